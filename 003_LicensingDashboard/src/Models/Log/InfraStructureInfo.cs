/*
 * Gathers machine facts for log headers and snapshots. It records the machine name, OS name and
 * version, the Windows 10 release id, physical memory, the .NET 4 release number and the licensing
 * component's file version. Every value is stored as text, and each registry or file lookup that
 * fails stores an explanatory message instead of throwing. The private constructor means instances
 * come only from Acquire.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualBasic.Devices;

namespace LicensingDashboard.Models.Log
{
    public class InfraStructureInfo
    {
        public string MachineName { get; private set; }
        public string Win10_ReleaseID { get; private set; }
        public string OS_FullName { get; private set; }
        public string OS_Version { get; private set; }
        public string MemoryGb { get; private set; }
        public string DotNetReleaseID { get; private set; }
        public string LicensingVersion { get; private set; }

        public static InfraStructureInfo Acquire()
        {
            var inf = new InfraStructureInfo();
            inf.MachineName = Environment.MachineName;

            var compInfo = new ComputerInfo();
            inf.Win10_ReleaseID = string.Empty;

            inf.Win10_ReleaseID = string.Empty;      // non-Win10

            // Outside Windows 10, Win10_ReleaseID stays empty.
            if (compInfo.OSFullName.Contains("Windows 10"))
            {
                try
                {
                    // Registry.GetValue returns the "" default when the value is absent, but null
                    // when the key is absent. The ToString call on null then throws, and the catch
                    // records the failure text.
                    inf.Win10_ReleaseID = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion",
                        "ReleaseId", "").ToString();
                }
                catch (Exception)
                {
                    inf.Win10_ReleaseID = "unable to read from registry";
                }
            }

            // Converts bytes to GiB by dividing by 1024 three times. For example, 17,179,869,184
            // bytes becomes 16.00.
            var m1 = (double)compInfo.TotalPhysicalMemory / 1024;
            var m2 = m1 / 1024;
            var m3 = m2 / 1024;

            inf.OS_FullName = compInfo.OSFullName;
            inf.OS_Version = compInfo.OSVersion;
            // "F2" gives two decimals, using the current culture's decimal separator.
            inf.MemoryGb = m3.ToString("F2");

            inf.DotNetReleaseID = string.Empty;
            try
            {
                inf.DotNetReleaseID = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full",
                    "Release", "").ToString();
            }
            catch (Exception)
            {
                inf.DotNetReleaseID = "unable to read from registry";
            }

            // DALDEVANLicnsngComProxy version
            var commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The folder and the DLL are checked in turn, so the message states which of the two
            // is missing.
            var riFolder = Path.Combine(commonAppDataPath, "DALDEVAN");
            try
            {
                if (!Directory.Exists(riFolder))
                {
                    inf.LicensingVersion = $"Critical Folder is missing: {riFolder}";
                }
                else
                {
                    var riLicnsngComPath = Path.Combine(riFolder, "DALDEVANLicenseManagerCOM.dll");
                    if (!File.Exists(riLicnsngComPath))
                    {
                        inf.LicensingVersion = "DALDEVAN Licensing component is missing";
                    }
                    else
                    {
                        var fvInfo = FileVersionInfo.GetVersionInfo(riLicnsngComPath);
                        // FileVersion comes from the DLL's version resource and is null when the
                        // file has none.
                        inf.LicensingVersion = fvInfo.FileVersion;
                    }
                }
            }
            catch(Exception ex)
            {
                inf.LicensingVersion = $"Error obtaining DALDEVAN Licensing component info: {ex.Message}";
            }
            return inf;
        }

        private InfraStructureInfo() { /* only allow initialization via Aqcuire() */ }
    }
}
