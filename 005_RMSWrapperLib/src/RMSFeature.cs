/*
 * Describes one licensed feature reported by a server: its name, version and license counts,
 * filled in by RMS_DALDEVAN.GetFeaturesAsync. The constructor keeps the raw version string and
 * also parses it into a four-part Version. Authorization uses a separate major/minor comparison,
 * which is cached after its first use. The rest of the class formats the feature as display text
 * or CSV.
 */
using System;
using RMS_WrapperLib.Helpers;

namespace RMS_WrapperLib
{
    public class RMSFeature
    {
        /// <summary>
        /// Column order matches the fields written by NameVersionTotal_Csv.
        /// </summary>
        public const string NameVersionTotal_HeaderCsv = "Product,Version,TotalLicenses";

        public RMSFeature(string name, string version)
        {
            ProductName = name;
            VersionStr = version;
            // ToVersion strips trailing dots, turns an empty string into "1", and pads to four
            // parts, so "5.2." becomes 5.2.0.0.
            Version = VersionStr.ToVersion();
        }

        /// <summary>
        /// The clone starts with VersionIsAuthorized false and no cached _rmsVersion, so callers
        /// must call SetIfVersionIsAuthorized on it again. Version is re-parsed from VersionStr, so
        /// a Version set separately is not carried over.
        /// </summary>
        public RMSFeature Clone()
        {
            var ret = new RMSFeature(ProductName, VersionStr)
            {
                MayCommute = MayCommute,
                TotalLicenses = TotalLicenses,
                TotalLicensesInUse = TotalLicensesInUse,
                CommuterLicensesInUse = CommuterLicensesInUse,
                CommuterLicensesLeft = CommuterLicensesLeft,
                ProductNameAbbrev2 = ProductNameAbbrev2,
            };

            return ret;
        }

        public string ProductName { get; }
        public string ProductNameAbbrev2 { get; set; }
        public string VersionStr { get; set; }
        public Version Version { get; set; }
        public bool MayCommute { get; set; }
        public int TotalLicenses { get; set; }
        public int TotalLicensesInUse { get; set; }
        public int CommuterLicensesInUse { get; set; }
        public int CommuterLicensesLeft { get; set; }
        public bool VersionIsAuthorized { get; private set; }
        public bool VersionIsNotAuthorized => !VersionIsAuthorized;

        /// <summary>
        /// Holds the major and minor of VersionStr, parsed on the first authorization check. Later
        /// changes to VersionStr do not update it.
        /// </summary>
        Tuple<int, int> _rmsVersion;

        public void SetIfVersionIsAuthorized(string inpVersionStr)
        {
            VersionIsAuthorized = isVersionAuthorized(inpVersionStr);
        }

        /// <summary>
        /// Returns true when this feature's major.minor is at least the requested one. Major is
        /// compared first, then minor only when the majors are equal. For example, "5.2" against
        /// "5.1" gives true, against "6.0" gives false, and "5" against "5.1" compares 0 &gt;= 1
        /// and gives false. A null or empty string on either side gives false.
        /// </summary>
        bool isVersionAuthorized(string inpVersionStr)
        {
            if (_rmsVersion == null)
            {
                _rmsVersion = convertVersionStr(VersionStr);
                if (_rmsVersion == null)
                    return false;
            }

            Tuple<int, int> testVersion = convertVersionStr(inpVersionStr);

            if (testVersion == null)
                return false;

            if (_rmsVersion.Item1 > testVersion.Item1)
                return true;

            if (_rmsVersion.Item1 < testVersion.Item1)
                return false;

            return _rmsVersion.Item2 >= testVersion.Item2;
        }

        /// <summary>
        /// Reads only the first two dot-separated parts, so "5.2.7" gives (5, 2) and "5" gives (5,
        /// 0). int.Parse throws on a non-numeric part.
        /// </summary>
        Tuple<int, int> convertVersionStr(string versionStr)
        {
            if (string.IsNullOrEmpty(versionStr))
                return null;

            var verParts = versionStr.Split('.');

            int major = int.Parse(verParts[0]);
            int minor = 0;
            if (verParts.Length >= 2)
                minor = int.Parse(verParts[1]);

            return new Tuple<int, int>(major, minor);
        }

        public string NameVersionTotal_Str => string.Format("{0} - {1} - {2}", ProductName, VersionStr, TotalLicenses);
        /// <summary>
        /// Name and version are wrapped in double quotes by Dq, so commas inside them don't split
        /// the CSV columns. The count is left unquoted.
        /// </summary>
        public string NameVersionTotal_Csv => string.Format("{0},{1},{2}", ProductName.Dq(), VersionStr.Dq(), TotalLicenses);
        public string NameVersionAllCounts_Str => string.Format("{0} - {1} {2} of {3} Total Licenses, {4} Commuted", ProductName, VersionStr, TotalLicensesInUse, TotalLicenses, CommuterLicensesInUse);

        public override string ToString()
        {
            // Unlike NameVersionAllCounts_Str, this prints the parsed Version, so "5.2" shows as
            // 5.2.0.0.
            return string.Format("{0} - {1} {2} of {3} Total Licenses, {4} Commuted", ProductName, Version, TotalLicensesInUse, TotalLicenses, CommuterLicensesInUse);
        }
    }
}
