using Microsoft.Win32;
using System;

namespace Tests
{
    /// <summary>
    /// Writes the vendor's registry keys the tests read. Each run points Mono's registry at fresh
    /// folders (HOME, MONO_REGISTRY_PATH), and each test starts from empty vendor keys. Mono lists
    /// subkey names in lower case, so the tests name their products in lower case.
    /// </summary>
    public static class Reg
    {
        public const string Root = "DALDEVAN Technologies";
        public const string Uninstall = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public static void Clear()
        {
            Registry.CurrentUser.CreateSubKey("Software").DeleteSubKeyTree(Root, false);
            Registry.LocalMachine.CreateSubKey("SOFTWARE").DeleteSubKeyTree(Root, false);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall, false);
            Registry.LocalMachine.CreateSubKey(Uninstall).Close();
        }

        /// <summary>Machine hive: product key, version key with InstallGUID and its Default key.</summary>
        public static RegistryKey LM(string product, string version, string licenseType = null)
        {
            var p = Registry.LocalMachine.CreateSubKey($@"SOFTWARE\{Root}\{product}");
            if (licenseType != null) p.SetValue("License Type", licenseType);
            var v = p.CreateSubKey(version);
            v.SetValue("InstallGUID", "{" + Guid.NewGuid() + "}");
            v.SetValue("Version", "3.1");
            v.CreateSubKey("Default").SetValue("EXE Path", $@"C:\{product}\{product}.exe");
            return p;
        }

        public static RegistryKey CU(string product, string version)
        {
            var p = Registry.CurrentUser.CreateSubKey($@"Software\{Root}\{product}");
            p.CreateSubKey(version).Close();
            return p;
        }

        public static void Servers(string host, string list)
        {
            foreach (var k in new[] { Registry.CurrentUser.CreateSubKey($@"Software\{Root}"),
                                      Registry.LocalMachine.CreateSubKey($@"SOFTWARE\{Root}\Default") })
            {
                k.SetValue("LS Host", host);
                k.SetValue("LS Query List", list);
            }
        }
    }
}
