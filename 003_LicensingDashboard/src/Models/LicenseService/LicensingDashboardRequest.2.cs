using System;
using System.IO;

namespace LicensingDashboard.Models.LicenseService
{
    public partial class LicensingDashboardRequest
    {
        public static Tuple<eFindDashboard, string> FindLicensingDashboardExe(string productExePath)
        {
            // Used to Launch LicensingDashboard.exe e.g. 'Go To Function' buttons or open/close local Keys
            // Find the Dashboard EXE: it should be somwhere under a parent containing "\Utilities\bin"

            if (string.IsNullOrEmpty(productExePath)) return new Tuple<eFindDashboard, string>(eFindDashboard.InvalidInput, null);
 
            var parentStr = productExePath;
            parentStr = parentStr.TrimEnd('\\');
            // Walks up one folder at a time until a parent holding "Utilities\bin" is found; e.g.
            // "C:\A\B\prod.exe" tries itself, then "C:\A\B", then "C:\A".
            while (!Directory.Exists(parentStr + "\\Utilities\\bin"))
            {
                var lastBslashIdx = parentStr.LastIndexOf('\\');
                // Running out of separators means the search reached the root without a match.
                if (lastBslashIdx < 0) return new Tuple<eFindDashboard, string>(eFindDashboard.FolderNotFound, null);
                parentStr = parentStr.Substring(0, lastBslashIdx);
            }
            // The exe is expected directly in the matching parent, not inside Utilities\bin.
            var tryFn = Path.Combine(parentStr, "LicensingDashboard.exe");
            return File.Exists(tryFn) ? new Tuple<eFindDashboard, string>(eFindDashboard.Success, tryFn) : new Tuple<eFindDashboard, string>(eFindDashboard.ExeNotFound, null);
        }


    }
}
