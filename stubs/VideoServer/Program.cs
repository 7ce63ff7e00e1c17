// Stands for the video server and vehicle terminal that DyPlay connects to; see Terminal.cs.
// mono bin/VideoServer.exe <address> <port> <terminal number> <user> <password> <SD-card folder>
// Lines on standard input: "off" takes the terminal offline (0x00), "on" brings it back (0x01).
using System;
using System.Threading;

namespace VideoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.Error.WriteLine("usage: VideoServer <address> <port> <terminal number> <user> <password> <SD-card folder>");
                return 2;
            }
            var terminal = new Terminal(args[0], int.Parse(args[1]), args[2], args[3], args[4], args[5]);
            terminal.Start();
            Console.WriteLine("video server {0}:{1}, terminal {2}, SD card {3}", args[0], args[1], args[2], args[5]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "off") terminal.SetOnline(false);
                if (line.Trim() == "on") terminal.SetOnline(true);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
