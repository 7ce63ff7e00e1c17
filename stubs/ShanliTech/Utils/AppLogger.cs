// Stands for ShanliTech.Utils.Log (outside code, not served): the application logger
// eChatMain and AudioManager write errors to (AppLogger.Instance.Log.Error).
// Writes each line to standard error and to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace ShanliTech.Utils.Log
{
    public sealed class AppLogger
    {
        private static readonly AppLogger instance = new AppLogger();

        public static AppLogger Instance
        {
            get { return instance; }
        }

        public Logger Log { get; private set; }

        private AppLogger()
        {
            Log = new Logger();
        }
    }

    public sealed class Logger
    {
        private readonly object writeLock = new object();

        public void Error(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " ERROR " + message;
            lock (writeLock)
            {
                Console.Error.WriteLine(line);
                Trace.WriteLine(line);
            }
        }
    }
}
