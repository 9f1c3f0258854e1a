using RMS_WrapperLib.Helpers;
using System;

namespace LicensingDashboard.Models.Product.Identity
{
    public class ProductIdentity
    {
        public string Name { get; }
        public string Abbrev2 { get; }
        public eProductFamily ProductFamily { get; }
        public string ProductFamilyName
        {
            get
            {
                switch (ProductFamily)
                {
                    case eProductFamily.DALDEVANFloor:
                        return "DALDEVANFloor";
                }
                // Only DALDEVANFloor has a family name; every other family, including None, gives an
                // empty string.
                return string.Empty;
            }
        }


        public ProductIdentity(string name, string abbrev2) : this(eProductFamily.None, name, abbrev2) { }

        public ProductIdentity(eProductFamily prodFamily, string name, string abbrev2)
        {
            ProductFamily = prodFamily;
            Name = name;
            Abbrev2 = abbrev2;
        }

        public ProductIdentity(eProductFamily prodFamily, string name)
        {
            ProductFamily = prodFamily;
            Name = name;
            Abbrev2 = string.Empty;
        }
        
        /// <summary>
        /// not all products can change licese types
        /// </summary>
        public bool CanChangeLicenseType
        {
            get
            {
                // The comparison is case-sensitive, so "se" is still changeable.
                if (Abbrev2 == "SE" || Abbrev2 == "F3")
                    return false;
                return true;
            }
        }

        // products that only have a subscription license type will have these abbrevs.
        public bool IsSubscriptionLicenseOnly
        {
            get
            {
                return !CanChangeLicenseType;
            }
        }

        /// <summary>
        /// If client is below this version, the program will set the license type
        /// </summary>
        public bool SupportsMultipleLicenseTypes(string versionStr)
        {

            // Products that cannot change license type never support more than one, whatever the
            // client version.
            if (CanChangeLicenseType == false)
                return false;

            if (string.IsNullOrEmpty(versionStr))
                return false;

            // Name is checked before the version is parsed, so ADAPT and FELT products return true
            // for any non-empty version string; the SE/F3 check above still runs first and wins.
            if (Name.StartsWith("ADAPT") || Name.StartsWith("FELT")) {
                // don't use product abbrev, which in this case would be PT and RP for PT+RC and RC+
                return true;
            }

            var version = versionStr.ToVersion();

            switch (Abbrev2)
            {
                case "3D":
                    // A major version of 18 or higher is needed, e.g. 18.0 gives true and 17.9
                    // gives false.
                    return version.Major > 17;

                case "2D":
                    return version.Major > 18;

                case "FL":    // fl
                case "ES":  // es
                    return version.Major > 15;
                case "FD":
                    return version.Major > 13;
                case "CN":
                    // Unlike the other cases, this compares the full version: 11.0.3 and later
                    // give true, 11.0.2 gives false.
                    var firstVersionConnect = new Version(11, 0, 3);
                    return Extensions.VersionCompare(version, firstVersionConnect) >= 0;
                default:
                    // Unlisted abbrevs are treated as single license type.
                    return false;
            }
        }

        public bool IsInFamily(eProductFamily prodFamily)
        {
            return ProductFamily == prodFamily;
        }

        /// <summary>
        /// Name, but not Abbrev2 will be populate with a product
        /// e.g. ADAPT, or DALDEVANFoundation
        /// </summary>
        public bool IsA_ProductFamily
        {
            get
            {
                // A null or empty Abbrev2 with family None counts as a specific product, so
                // identities built with the name-and-abbrev constructor are never families.
                return string.IsNullOrEmpty(Abbrev2) && ProductFamily != eProductFamily.None;
            }
        }

        public bool IsA_SpecificProduct
        {
            get
            {
                return !IsA_ProductFamily;
            }
        }

        public bool IsProductAbbrev2(string slsID)
        {
            return Abbrev2 == slsID;
        }

        public bool Is_ADAPT_Builder_RC
        {
            get { return IsProductAbbrev2("BR"); }
        }
        public bool Is_ADAPT_Builder_PT
        {
            get { return IsProductAbbrev2("BP"); }
        }

        public bool Is_ADAPT_Builder_Foundation
        {
            get { return IsProductAbbrev2("BF"); }
        }

        public bool Is_ADAPT_Builder_FELT3D
        {
            get { return IsProductAbbrev2("F3"); }
        }

        public bool Is_ADAPT_PTRC_PTRC
        {
            get { return IsProductAbbrev2("PT"); }
        }

        public bool Is_ADAPT_PTRC_RC_Plus
        {
            get { return IsProductAbbrev2("RP"); }
        }

        public bool Is_DALDEVAN_FL
        {
            get { return IsProductAbbrev2("FL"); }
        }

        public bool Is_DALDEVAN_FL_ES
        {
            get { return IsProductAbbrev2("ES"); }
        }

    }
}
