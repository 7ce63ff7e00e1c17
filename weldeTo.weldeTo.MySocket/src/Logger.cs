/*
 * Writes a timestamped line with the exception's type name and message to standard error; the
 * stack trace is not written.
 */
using System;

namespace weldeTo.weldeTo.MySocket
{
    /// <summary>
    /// 异常日志: 写到标准错误
    /// </summary>
    public static class Logger
    {
        public static void Trace(Exception ex)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex.GetType().Name + ": " + ex.Message);
        }
    }
}
