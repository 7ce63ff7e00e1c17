namespace RalvaRo.Common
{
    /// <summary>
    /// 群组类型，与 MsgGroup.GroupType、ptt.Group.Types.GroupType 取值相同
    /// </summary>
    public enum ChatGroupType
    {
        Builtin = 0,
        Static = 1,
        Temporary = 2,   //临时呼叫
    }
}
