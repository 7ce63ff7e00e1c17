/*
 * Holds one department as a tree node: its id, name, timestamp, chat groups and child departments
 * of the same type, so SubDepartmentList can nest a hierarchy of any depth. Every property is a
 * plain get/set over a private field with no checks or copying. The two lists stay null until a
 * caller assigns them, and callers share whatever list instance they set.
 */
using System.Collections.Generic;

namespace Entity
{
    public class DepartmentEntity
    {
        private uint _Did;
        private string _Name;
        private List<MsgGroup> _ChatGroupList;
        /// <summary>
        /// Each child is a full DepartmentEntity, so walking the tree means recursing through this
        /// list and checking for null at each level.
        /// </summary>
        private List<DepartmentEntity> _SubDepartmentList;
        private uint _Timestamp;

        public uint Did
        {
            get
            {
                return this._Did;
            }
            set
            {
                this._Did = value;
            }
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        public List<MsgGroup> ChatGroupList
        {
            get
            {
                return this._ChatGroupList;
            }
            set
            {
                this._ChatGroupList = value;
            }
        }

        public List<DepartmentEntity> SubDepartmentList
        {
            get
            {
                return this._SubDepartmentList;
            }
            set
            {
                this._SubDepartmentList = value;
            }
        }

        public uint Timestamp
        {
            get
            {
                return this._Timestamp;
            }
            set
            {
                this._Timestamp = value;
            }
        }
    }
}
