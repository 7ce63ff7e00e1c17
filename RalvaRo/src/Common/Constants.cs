using System;
using System.Configuration;

namespace RalvaRo.Common
{
    /// <summary>
    /// 常量与设置。服务器地址、端口取自程序配置文件 appSettings（SERVER_IP、TCP_SERVER_PORT）
    /// 或环境变量（RALVARO_SERVER_IP、RALVARO_TCP_SERVER_PORT），都没有时为本机。
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 指挥服务器地址
        /// </summary>
        public static string SERVER_IP = Setting("SERVER_IP", "127.0.0.1");

        /// <summary>
        /// 指挥服务器 TCP 端口
        /// </summary>
        public static int TCP_SERVER_PORT = Convert.ToInt32(Setting("TCP_SERVER_PORT", "19300"));

        /// <summary>
        /// 调度员的角色值（与 MsgUser.role 比较）
        /// </summary>
        public static int ddyRole = 1;

        /// <summary>
        /// 应答结果：成功
        /// </summary>
        public const int E_SUCCESS = 0;

        /// <summary>
        /// TCP 心跳间隔（毫秒）
        /// </summary>
        public static int TCPHeartbeatTime = 30000;

        private static string Setting(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable("RALVARO_" + name);
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
