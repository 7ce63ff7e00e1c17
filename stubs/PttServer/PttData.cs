// Stands for the PTT dispatch server's user store: the departments, talk groups and users of
// the stand-in server, read from the JSON data file it ships (ptt-data.json).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PttServer
{
    public class PttData
    {
        [JsonProperty("dispatcher_role")] public int DispatcherRole;
        [JsonProperty("location_report_period")] public uint LocationReportPeriod;
        [JsonProperty("departments")] public List<DepartmentRec> Departments = new List<DepartmentRec>();
        [JsonProperty("groups")] public List<GroupRec> Groups = new List<GroupRec>();
        [JsonProperty("users")] public List<UserRec> Users = new List<UserRec>();

        public static PttData Load(string path)
        {
            return JsonConvert.DeserializeObject<PttData>(File.ReadAllText(path));
        }

        public UserRec User(uint uid) { return Users.FirstOrDefault(u => u.Uid == uid); }
        public GroupRec Group(uint gid) { return Groups.FirstOrDefault(g => g.Gid == gid); }
        public DepartmentRec Department(uint did) { return Departments.FirstOrDefault(d => d.Did == did); }
    }

    public class DepartmentRec
    {
        [JsonProperty("did")] public uint Did;
        [JsonProperty("name")] public string Name;
        [JsonProperty("parent")] public uint Parent;
    }

    public class GroupRec
    {
        public const int TEMP = 2;   // MsgGroup.GroupType.TEMP
        [JsonProperty("gid")] public uint Gid;
        [JsonProperty("name")] public string Name;
        [JsonProperty("type")] public int Type;
        [JsonProperty("department")] public uint Department;
        [JsonProperty("members")] public List<uint> Members = new List<uint>();
        [JsonIgnore] public uint MicHolder;   // 0 while nobody holds the mic
    }

    public class UserRec
    {
        [JsonProperty("uid")] public uint Uid;
        [JsonProperty("name")] public string Name;
        [JsonProperty("password")] public string Password;   // MD5, hex
        [JsonProperty("department")] public uint Department;
        [JsonProperty("role")] public int Role;
        [JsonProperty("audio_enabled")] public bool AudioEnabled;
        [JsonProperty("location_on")] public bool LocationOn;
        [JsonProperty("default_group")] public uint DefaultGroup;
    }
}
