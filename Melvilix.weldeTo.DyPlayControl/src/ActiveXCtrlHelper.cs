/*
 * Writes and removes the registry entries that let a .NET type be created as an ActiveX control,
 * under HKEY_CLASSES_ROOT\CLSID\{guid of the type}. Both entry points get the key path from
 * ClsidKey, so registration and removal always act on the same key. RegasmRegisterControl fills
 * the default value and the InprocServer32, Control, MiscStatus, TypeLib and Version subkeys from
 * the type and its assembly. RegasmUnregisterControl deletes the whole tree in one call. A failed
 * registry write surfaces as an exception to the caller.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Melvilix.weldeTo.DyPlayControl
{
    /// <summary>
    /// ActiveX 控件注册辅助类：DyPlay.Register/Unregister（ComRegisterFunction/ComUnregisterFunction）调用。
    /// 在 HKEY_CLASSES_ROOT\CLSID\{控件Guid} 下写入或删除控件的注册项。
    /// </summary>
    internal static class ActiveXCtrlHelper
    {
        // MiscStatus 的 OLEMISC 标志
        private const int OLEMISC_RECOMPOSEONRESIZE = 0x1;
        private const int OLEMISC_CANTLINKINSIDE = 0x10;
        private const int OLEMISC_INSIDEOUT = 0x80;
        private const int OLEMISC_ACTIVATEWHENVISIBLE = 0x100;
        private const int OLEMISC_SETCLIENTSITEFIRST = 0x20000;

        /// <summary>
        /// 控件的注册项路径 CLSID\{Guid}
        /// </summary>
        private static string ClsidKey(Type t)
        {
            // "B" gives the braced, hyphenated GUID form; upper-casing makes every call produce
            // the same key text, shaped like CLSID\{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}.
            return @"CLSID\" + t.GUID.ToString("B").ToUpper();
        }

        /// <summary>
        /// 注册控件：InprocServer32、Control、MiscStatus、TypeLib、Version
        /// </summary>
        /// <param name="t">控件类型</param>
        internal static void RegasmRegisterControl(Type t)
        {
            Assembly asm = t.Assembly;
            // CreateSubKey opens the key if it already exists, so registering again overwrites the
            // values instead of failing.
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ClsidKey(t)))
            {
                key.SetValue("", t.FullName);

                // 进程内服务器：由 mscoree.dll 加载本程序集中的类
                using (RegistryKey subkey = key.CreateSubKey("InprocServer32"))
                {
                    subkey.SetValue("", "mscoree.dll");
                    subkey.SetValue("ThreadingModel", "Both");
                    subkey.SetValue("Class", t.FullName);
                    // Assembly, RuntimeVersion and CodeBase together record which assembly to
                    // load, under which runtime, and from what path.
                    subkey.SetValue("Assembly", asm.FullName);
                    subkey.SetValue("RuntimeVersion", asm.ImageRuntimeVersion);
                    subkey.SetValue("CodeBase", asm.CodeBase);
                }

                // 标识为 ActiveX 控件
                using (key.CreateSubKey("Control"))
                {
                }

                // 控件的创建与显示方式
                using (RegistryKey subkey = key.CreateSubKey("MiscStatus"))
                {
                    // The flags are distinct bits, so adding them equals OR-ing them: 0x1 + 0x10 +
                    // 0x80 + 0x100 + 0x20000 = 0x20191, which is 131473.
                    int iMiscStatus = OLEMISC_RECOMPOSEONRESIZE + OLEMISC_CANTLINKINSIDE + OLEMISC_INSIDEOUT
                        + OLEMISC_ACTIVATEWHENVISIBLE + OLEMISC_SETCLIENTSITEFIRST;
                    // The value is stored as the decimal string "131473", not as a DWORD.
                    subkey.SetValue("", iMiscStatus.ToString(), RegistryValueKind.String);
                }

                // 类型库：程序集的 Guid 特性即类型库 ID
                using (RegistryKey subkey = key.CreateSubKey("TypeLib"))
                {
                    GuidAttribute libId = (GuidAttribute)Attribute.GetCustomAttribute(asm, typeof(GuidAttribute));
                    // Without an assembly GuidAttribute the TypeLib subkey is still created, but
                    // it is left with no value.
                    if (libId != null)
                    {
                        // new Guid throws on a malformed attribute string, which leaves the keys
                        // written so far in place.
                        subkey.SetValue("", new Guid(libId.Value).ToString("B").ToUpper(), RegistryValueKind.String);
                    }
                }

                // 控件版本：程序集的主、次版本号
                using (RegistryKey subkey = key.CreateSubKey("Version"))
                {
                    Version ver = asm.GetName().Version;
                    subkey.SetValue("", String.Format("{0}.{1}", ver.Major, ver.Minor));
                }
            }
        }

        /// <summary>
        /// 注销控件：删除 CLSID\{Guid} 及其下所有注册项
        /// </summary>
        /// <param name="t">控件类型</param>
        internal static void RegasmUnregisterControl(Type t)
        {
            // Passing false means a control that was never registered is removed without an
            // exception.
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidKey(t), false);
        }
    }
}
