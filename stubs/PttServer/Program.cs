// Stands for the PTT dispatch server that eChatMain connects to: TCP signalling (Pttpro-framed
// ptt messages) and the UDP MIC relay of the talk groups, its users from a data file.
// mono bin/PttServer.exe [--address 127.0.0.1] [--tcp 19300] [--udp 19301] [--data ptt-data.json] [--ping 10]
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace PttServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string address = "127.0.0.1", data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ptt-data.json");
            int tcp = 19300, udp = 19301, ping = 10;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--address": address = args[i + 1]; break;
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--udp": udp = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--ping": ping = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            var server = new PttServer(PttData.Load(data), IPAddress.Parse(address), tcp, udp, ping * 1000);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine("PTT server: signalling tcp {0}:{1}, MIC relay udp {0}:{2}, data {3}", address, server.TcpPort, server.UdpPort, data);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
