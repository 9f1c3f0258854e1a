// Stand-in for SLSLib, the vendor's cloud sign-in and subscription client (the maker's own, not
// published): a product's licences in an account. The stand-in grants none, so it makes none of these.
using System;
using System.Collections.Generic;

namespace SLSLib
{
    public class SLSFeature
    {
        public string ProductName { get; internal set; }
        public string ProductNameAbbrev2 { get; internal set; }
        public IEnumerable<SLSFeatureLicense> LicenseTypeList { get; internal set; } = new List<SLSFeatureLicense>();
    }

    public class SLSFeatureLicense
    {
        public eSLSLicenseType LicenseType { get; internal set; }
        public DateTime? Expiration { get; internal set; }
        public int TotalSeats { get; internal set; }
        /// <summary>The key number in decimal.</summary>
        public string KeyID { get; internal set; }
    }
}
