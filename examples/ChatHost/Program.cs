// Example host for eChatMain, doing the host's part only: creates it, points it at the PTT
// server, connects, logs in, enters the default group and prints every event it raises.
// Usage: ChatHost.exe <server IP> <server port> <user> <password>
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using RalvaRo;

namespace ChatHost
{
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for the message loop started below.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Exactly four arguments are needed; otherwise the usage line goes to stderr and the
            // exit code is 2.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: ChatHost.exe <server IP> <server port> <user> <password>");
                return 2;
            }
            eChatMain chat = new eChatMain();
            chat.SERVER_IP = args[0];
            // int.Parse throws FormatException on a non-numeric port, and nothing here catches it.
            chat.SERVER_PORT = int.Parse(args[1]);

            // Login is sent only from the connected event with result 0; a failed connect is just
            // printed, and the process keeps running with no further step.
            chat.OnConnected += (s, e) => { Print("OnConnected", e); if (e.result == 0) chat.Login(args[2], args[3]); };
            chat.OnLogin += (s, e) =>
            {
                Print("OnLogin", e);
                // After a successful login the client enters the default group; a failed login
                // ends the process with exit code 1.
                if (e.result == 0) chat.EnterDefaultGroup();
                else Environment.Exit(1);
            };
            // The remaining handlers only print, so every result and server push shows up on the
            // console.
            chat.OnLoginOut += (s, e) => Print("OnLoginOut", e);
            chat.OnChangePassword += (s, e) => Print("OnChangePassword", e);
            chat.OnGetGroups += (s, e) => Print("OnGetGroups", e);
            chat.OnGetDepartments += (s, e) => Print("OnGetDepartments", e);
            chat.OnQueryMembers += (s, e) => Print("OnQueryMembers", e);
            chat.OnQueryDepartmentMembers += (s, e) => Print("OnQueryDepartmentMembers", e);
            chat.OnEnterGroup += (s, e) => Print("OnEnterGroup", e);
            chat.OnLeftGroup += (s, e) => Print("OnLeftGroup", e);
            chat.OnRequestMic += (s, e) => Print("OnRequestMic", e);
            chat.OnReleaseMic += (s, e) => Print("OnReleaseMic", e);
            chat.OnTempCall += (s, e) => Print("OnTempCall", e);
            chat.OnQueryUsers += (s, e) => Print("OnQueryUsers", e);
            chat.OnDispatch += (s, e) => Print("OnDispatch", e);
            chat.OnTakebackMic += (s, e) => Print("OnTakebackMic", e);
            chat.OnPostWorkSheet += (s, e) => Print("OnPostWorkSheet", e);
            chat.PushCurrentGroup += (s, e) => Print("PushCurrentGroup", e);
            chat.PushGroupsChange += (s, e) => Print("PushGroupsChange", e);
            chat.PushMembersChange += (s, e) => Print("PushMembersChange", e);
            chat.PushLostMic += (s, e) => Print("PushLostMic", e);
            chat.PushConfigure += (s, e) => Print("PushConfigure", e);
            chat.PushKickOut += (s, e) => Print("PushKickOut", e);
            chat.PushMemberGotMic += (s, e) => Print("PushMemberGotMic", e);
            chat.PushMemberLostMic += (s, e) => Print("PushMemberLostMic", e);
            chat.PushUsersChanged += (s, e) => Print("PushUsersChanged", e);

            // All handlers are attached before Connect, so no event raised during the connect is
            // missed.
            chat.Connect();
            // Runs a message loop with no form on this thread; Main returns 0 only after
            // Application.Exit ends that loop.
            Application.Run();
            return 0;
        }

        static void Print(string name, EventArgs e)
        {
            // Time to the millisecond, the event name, then the event args serialized with their
            // runtime type, so subclass fields appear in the JSON.
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + name + " " + JsonConvert.SerializeObject(e));
        }
    }
}
