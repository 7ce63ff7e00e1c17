/*
 * Registers the control class in the live registry, checks the COM keys it writes under
 * HKEY_CLASSES_ROOT, then unregisters it and checks that the keys are gone and that a second
 * unregister is harmless. It then reads the control's IObjectSafety answers for a few interface
 * IDs.
 */
using System;
using Melvilix.weldeTo.DyPlayControl;
using Microsoft.Win32;
using Xunit;
using Control = Melvilix.weldeTo.DyPlayControl.DyPlay;

namespace Tests.DyPlay
{
    public class RegistryTests
    {
        [Fact]
        public void RegisterAddsTheControlKeysAndUnregisterRemovesThem()
        {
            string clsid = @"CLSID\{C37A731A-11E9-4FBB-913A-4C3679A42C46}";
            Control.Register(typeof(Control));
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
                {
                    Assert.NotNull(key.OpenSubKey("Control"));
                    Assert.Equal("mscoree.dll", key.OpenSubKey("InprocServer32").GetValue(""));
                    Assert.Equal(typeof(Control).FullName, key.OpenSubKey("InprocServer32").GetValue("Class"));
                    Assert.Equal("131473", key.OpenSubKey("MiscStatus").GetValue(""));
                    Assert.Equal("{8D03AFEA-9A6F-4A50-AF3A-294C31876CE8}", key.OpenSubKey("TypeLib").GetValue(""));
                    Assert.Equal("1.0", key.OpenSubKey("Version").GetValue(""));
                }
            }
            finally
            {
                // Runs in finally, so a failing key assertion still removes the keys it checked.
                Control.Unregister(typeof(Control));
            }
            // Reached only when every key assertion above has passed, because it follows the
            // finally block.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid));
            // Unregistering what is not registered (regasm /u twice) does not throw.
            Control.Unregister(typeof(Control));

            // IObjectSafety: IDispatch(Ex) 可安全脚本 (1), IPersist* 可安全初始化 (2), 其他接口 E_NOINTERFACE
            IObjectSafety safety = new Control();
            // Returns the enabled-options value when the call gives S_OK (0), and the HRESULT
            // otherwise, so one Assert.Equal covers both outcomes: an unknown interface yields
            // 0x80004002 (E_NOINTERFACE), not an options value.
            Func<string, int> enabled = iid => { Guid g = new Guid(iid); int s = 0, e = 0, r = safety.GetInterfaceSafetyOptions(ref g, ref s, ref e); return r == 0 ? e : r; };
            Assert.Equal(1, enabled("00020400-0000-0000-C000-000000000046"));
            Assert.Equal(1, enabled("A6EF9860-C720-11D0-9337-00A0C90DCAA9"));
            Assert.Equal(2, enabled("37D84F60-42CB-11CE-8135-00AA004BB851"));
            Assert.Equal(unchecked((int)0x80004002), enabled("00000000-0000-0000-0000-000000000001"));
            Guid dispatch = new Guid("00020400-0000-0000-C000-000000000046");
            // Asking for the bit already reported as enabled for IDispatch is accepted with S_OK.
            Assert.Equal(0, safety.SetInterfaceSafetyOptions(ref dispatch, 1, 1));
        }
    }
}
