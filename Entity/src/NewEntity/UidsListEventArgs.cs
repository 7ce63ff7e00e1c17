/*
 * Carries a list of user ids with the inherited result code and remark.
 */
using System.Collections.Generic;

namespace Entity.NewEntity
{
    public class UidsListEventArgs : ResultEventArgs
    {
        public List<uint> UidsList { get; set; }
    }
}
