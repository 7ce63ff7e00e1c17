// Stands for ShanliTech.Utils.Log (outside code, not served): the application logger
// eChatMain and AudioManager write errors to (AppLogger.Instance.Log.Error).
// Hands each line to a log4net logger, whose appender writes it to standard error.
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace ShanliTech.Utils.Log
{
    public sealed class AppLogger
    {
        private static readonly AppLogger instance = new AppLogger();

        public static AppLogger Instance
        {
            get { return instance; }
        }

        public ILog Log { get; private set; }

        private AppLogger()
        {
            BasicConfigurator.Configure(new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Layout = new PatternLayout("%date %level %message%newline") });
            Log = LogManager.GetLogger(typeof(AppLogger));
        }
    }
}
