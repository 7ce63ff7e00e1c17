/*
 * Carries one department tree alongside the inherited result code and remark.
 */
namespace Entity.NewEntity
{
    public class DepartmentEventArgs : ResultEventArgs
    {
        public DepartmentEntity Department { get; set; }
    }
}
