using System.Reflection;
using System.Runtime.InteropServices;

// 控件程序集信息。Guid 是类型库 ID，ActiveXCtrlHelper 把它写入 CLSID\{...}\TypeLib，
// 版本号的主、次版本写入 CLSID\{...}\Version。
[assembly: AssemblyTitle("Melvilix.weldeTo.DyPlayControl")]
[assembly: ComVisible(true)]
[assembly: Guid("8D03AFEA-9A6F-4A50-AF3A-294C31876CE8")]
[assembly: AssemblyVersion("1.0.0.0")]
