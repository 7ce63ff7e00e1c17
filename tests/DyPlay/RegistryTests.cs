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
                Control.Unregister(typeof(Control));
            }
            Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid));
            // Unregistering what is not registered (regasm /u twice) does not throw.
            Control.Unregister(typeof(Control));
        }
    }
}
