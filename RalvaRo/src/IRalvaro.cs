/*
 * Declares the dispatch-session operations that COM clients call through a dual interface,
 * implemented by eChatMain. The bool methods report only whether a request could be sent; results
 * arrive later through eChatMain's events. The string methods answer from locally cached data and
 * take ids as comma-separated text.
 */
using System.Runtime.InteropServices;

namespace RalvaRo
{
    /// <summary>
    /// 调度：登录、群组、成员、麦克
    /// </summary>
    [ComVisible(true)]
    [Guid("ce67b2c8-2dd5-4ae8-adad-0f33e3982450")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRalvaro
    {
        string getMemberByID(string uidsobj);
        string getGroupByID(string gidsobj);
        string getGroupIdbyUserId(string uidobj);
        string getAllMembersID();
        string OpenSaveDialog();
        string EnterGroupName();
        /// <summary>
        /// Login and ChangePassword take plain passwords; the implementation hashes them with MD5
        /// before comparing or sending.
        /// </summary>
        bool Login(string userName, string password);
        bool LoginOut();
        bool ChangePassword(string oldpwd, string newpwd);
        bool GetDepartments(uint did);
        bool GetGroups();
        bool EnterGroup(uint gid);
        bool EnterDefaultGroup();
        bool LeftGroup(uint gid);
        bool QueryMembers(string gidsobj);
        bool QueryMembers(uint gid);
        bool QueryDepartmentMembers(uint[] dids);
        bool QueryUsers(uint gid, uint[] uids);
        bool RequestMic(uint gid);
        bool ReleaseMic(uint gid);
        bool TempCall(string uidsobj);
        bool Dispatch(uint gid, string uidsobj);
        bool TakebackMic(uint uid);
        bool ConfigureUser(string uidsobj, bool audio_enabled);
        bool ConfigureUserLocation(string uidsobj, bool switchLocation);
    }
}
