/*
 * Carries a group name together with the inherited result code and remark.
 */
namespace Entity.NewEntity
{
    public class EditGroupNameEventArgs : ResultEventArgs
    {
        public string Name { get; set; }
    }
}
