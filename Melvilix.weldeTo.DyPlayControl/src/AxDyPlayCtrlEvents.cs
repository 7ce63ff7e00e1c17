using System;
using System.Runtime.InteropServices;  //模拟接口

namespace Melvilix.weldeTo.DyPlayControl
{
    #region 事件接口
    /// <summary>
    /// DyPlay 的 COM 事件源接口（ComSourceInterfaces 指向此接口）。
    /// 控件目前不向宿主发出事件，接口为空。
    /// </summary>
    [Guid("7E771A65-C4B7-493E-BF60-97618385F4BE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface AxDyPlayCtrlEvents
    {
    }
    #endregion
}
