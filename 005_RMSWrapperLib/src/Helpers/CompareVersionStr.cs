using System;
using System.Collections.Generic;

namespace RMS_WrapperLib.Helpers
{
    /// <summary>
    /// Sorts version strings by numeric value, so "10.0" comes after "9.1"; null strings throw.
    /// </summary>
    public class CompareVersionStr : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return x.ToVersion().VersionCompare(y.ToVersion());
        }
    }

    /// <summary>
    /// Same ordering as VersionCompare; a null x throws.
    /// </summary>
    public class CompareVersion : IComparer<Version>
    {
        public int Compare(Version x, Version y)
        {
            return x.VersionCompare(y);
        }
    }
}
