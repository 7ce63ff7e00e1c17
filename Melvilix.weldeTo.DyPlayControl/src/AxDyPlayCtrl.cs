using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;  //模拟接口
using Microsoft.DirectX.DirectSound;

namespace Melvilix.weldeTo.DyPlayControl
{
    #region 接口实现
    /// <summary>
    /// DyPlayCtrl 需要自行实现的接口：
    /// LicencePlate 
    /// SimOrNumber 
    /// ServerIP 
    /// ServerPort 
    /// SDDownloadPath 
    /// CapturePicturePath 
    /// IsCapturePictureSave 
    /// StartConn()
    /// DyPlayClose()
    /// setLicencePlate
    /// setSimOrNumber
    /// setServerIP
    /// setServerPort
    /// setSDDownloadPath
    /// setCapturePicturePath
    /// setIsCapturePictureSave
    /// setIsUpData
    /// </summary>
    [Guid("B68471A5-EA1A-477a-9D7D-9DB36810CAF8")]
    public interface AxDyPlayCtrl
    {
        #region 属性
        /// <summary>
        /// 车牌号.
        /// </summary>
        System.String LicencePlate { get; set; }

        /// <summary>
        /// 本机号（SIM卡）.
        /// </summary>
        System.String SimOrNumber { get; set; }

        /// <summary>
        /// 服务器IP.
        /// </summary>
        System.String ServerIP { get; set; }

        /// <summary>
        /// 服务器端口.
        /// </summary>
        System.Int32 ServerPort { get; set; }

        /// <summary>
        /// SD下载保存文件夹.
        /// </summary>
        System.String SDDownloadPath { get; set; }

        /// <summary>
        /// 截图保存路径.
        /// </summary>
        System.String CapturePicturePath { get; set; }

        /// <summary>
        /// 是否截图保存.	
        /// </summary>
        bool IsCapturePictureSave { get; set; }
        #endregion
        #region 方法
        /// <summary>
        /// 连接服务器并开始播放
        /// </summary>
        void StartConn();

        /// <summary>
        /// 停止播放，关闭连接
        /// </summary>
        void DyPlayClose();

        /// <summary>
        /// Each set method mirrors the setter of the matching property, giving callers a plain
        /// method call for the same value.
        /// </summary>
        void setLicencePlate(string strLicencePlate);

        void setSimOrNumber(string strSimOrNumber);

        void setServerIP(string strServerIP);

        /// <summary>
        /// Takes a plain int; nothing in the interface limits it to a valid port number.
        /// </summary>
        void setServerPort(int iServerPort);

        void setSDDownloadPath(string strSDDownloadPath);

        void setCapturePicturePath(string strCapturePicturePath);

        /// <summary>
        /// Same value as the IsCapturePictureSave property.
        /// </summary>
        void setIsCapturePictureSave(bool bTrueOrFalse);

        /// <summary>
        /// Unlike the other setters, this has no matching property in the interface, so its value
        /// cannot be read back through it.
        /// </summary>
        void setIsUpData(bool bTrueOrFalse);
        #endregion
    }

    #endregion
}
