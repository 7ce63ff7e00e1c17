/*
 * Declares the COM IObjectSafety interface under its fixed GUID with an IUnknown-based layout, so
 * a hosting container can query and set a control's safety options through it.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;  //模拟接口
using Microsoft.DirectX.DirectSound;
using System.Windows.Forms;

namespace Melvilix.weldeTo.DyPlayControl
{
    #region 接口实现
    //使UserControl实现IObjectSafety接口
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig makes the HRESULT come back as this int instead of being thrown; both option
        /// masks travel by reference as unsigned 32-bit values.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4)] ref int pdwSupportedOptions, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4)] ref int pdwEnabledOptions);
        /// <summary>
        /// The set mask picks which option bits the enabled value applies to.
        /// </summary>
        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4)] int dwOptionSetMask, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4)] int dwEnabledOptions);

    }

    #endregion
}
