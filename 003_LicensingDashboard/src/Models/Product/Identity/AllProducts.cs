/*
 * Static catalogue that resolves product identities from the names and codes used by the registry,
 * RMS servers, USB keys and subscription features. Each product pairs a registry-name constant
 * with a two-letter code. The static constructor indexes one ProductIdentity per product by code
 * and by name. It also builds two maps for RMS and USB feature names that differ from the registry
 * name. Every lookup ends in one of the two dictionaries and returns null when nothing matches, so
 * callers must handle null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LicensingDashboard.Models.Product.Identity
{
    public class AllProducts
    {
        #region Data

        /// <summary>
        /// Each *_CleanRegName or *_Name constant listed in the static constructor is a key of
        /// _productDictByName, and each *_SLSid a key of _productDictByCode; changing one changes
        /// what the lookups accept.
        /// </summary>
        public const string DALDEVAN2D_CleanRegName = "DALDEVAN-2D";
        public const string DALDEVAN2D_SLSid = "2D";

        public const string DALDEVAN3D_CleanRegName = "DALDEVAN-3D";
        public const string DALDEVAN3D_SLSid = "3D";

        public const string DALDEVANFloor_CleanRegName = "DALDEVANFloor";
        public const string DALDEVANFloor_SLSid = "FL";

        public const string DALDEVANFoundation_CleanRegName = "DALDEVANFoundation";
        public const string DALDEVANFoundation_SLSid = "FD";

        public const string DALDEVANFoot_CleanRegName = "DALDEVANFoot";
        public const string DALDEVANFoot_SLSid = "RF";

        public const string DALDEVANBase_CleanRegName = "DALDEVANBase";
        public const string DALDEVANBase_SLSid = "RB";

        public const string DALDEVANSection_CleanRegName = "DALDEVANSection";
        public const string DALDEVANSection_SLSid = "SE";

        public const string DALDEVANConnection_CleanRegName = "DALDEVANConnection";
        public const string DALDEVANConnection_SLSid = "CN";

        public const string ADAPT_ABI_CleanRegName = "ADAPT-ABI";
        public const string ADAPT_ABI_SLSid = "AB";

        public const string ADAPT_FELT2_CleanRegName = "ADAPT-FELT";
        public const string ADAPT_FELT2_SLSid = "F2";

        public const string DALDEVANCalc_Name = "DALDEVANCalc";
        public const string DALDEVANCalc_SLSid = "RC";

        public const string DALDEVANFloor_ES_Name = "DALDEVANFloor ES";
        public const string DALDEVANFloor_ES_SLSid = "ES";
        /// <summary>
        /// The RMS feature name is the display name with spaces removed, e.g. "DALDEVANFloor ES"
        /// becomes "DALDEVANFloorES".
        /// </summary>
        public static string DALDEVANFloor_ES_Name_RMS => DALDEVANFloor_ES_Name.Replace(" ", string.Empty);

        public const string ADAPT_Builder_RC_CleanRegName = "ADAPT-Builder RC";
        public const string ADAPT_Builder_RC_SLSid = "BR";
        /// <summary>
        /// Same rule as the property above: "ADAPT-Builder RC" gives "ADAPT-BuilderRC", which the
        /// RMS map translates back.
        /// </summary>
        public static string ADAPT_Builder_RC_Name_RMS => ADAPT_Builder_RC_CleanRegName.Replace(" ", string.Empty);

        public const string ADAPT_Builder_PT_CleanRegName = "ADAPT-Builder PT";
        public const string ADAPT_Builder_PT_SLSid = "BP";
        public static string ADAPT_Builder_PT_Name_RMS => ADAPT_Builder_PT_CleanRegName.Replace(" ", string.Empty);

        /// <summary>
        /// These are literals because they break that rule: the registry name ends in
        /// "Foundations", the RMS and USB names use "Foundation", and only the RMS name drops the
        /// space.
        /// </summary>
        public const string ADAPT_Builder_Foundations_Name_RMS = "ADAPT-BuilderFoundation";
        public const string ADAPT_Builder_Foundations_Name_USB = "ADAPT-Builder Foundation";
        public const string ADAPT_Builder_Foundations_CleanRegName = "ADAPT-Builder Foundations";
        public const string ADAPT_Builder_Foundations_SLSid = "BF";

        public const string ADAPT_Builder_FELT3D_CleanRegName = "ADAPT-Builder Felt 3D";
        public const string ADAPT_Builder_FELT3D_SLSid = "F3";
        public static string ADAPT_Builder_FELT3D_Name_RMS => ADAPT_Builder_FELT3D_CleanRegName.Replace(" ", string.Empty);

        public const string ADAPT_PTRC_PTRC_CleanRegName = "ADAPT-PT/RC";
        public const string ADAPT_PTRC_PTRC_SLSid = "PT";

        public const string ADAPT_PTRC_RC_Plus_CleanRegName = "ADAPT-RC Plus";
        public const string ADAPT_PTRC_RC_Plus_SLSid = "RP";
        public static string ADAPT_PTRC_RC_Plus_Name_RMS => ADAPT_PTRC_RC_Plus_CleanRegName.Replace(" ", string.Empty);

        /// <summary>
        /// Both dictionaries are filled once in the static constructor and only read afterwards;
        /// lookups are case-sensitive, since they use the default string comparer.
        /// </summary>
        private static readonly Dictionary<string, ProductIdentity> _productDictByCode, _productDictByName;

        private static readonly Dictionary<string, string> _rmsFeatureToProductName;
        private static readonly Dictionary<string, string> _usbFeatureToProductName;

        private const string _blank = " ";
        #endregion

        static AllProducts()
        {
            // Only the two Floor entries pass a product family; the rest use the two-argument
            // constructor.
            var prodList = new List<ProductIdentity>()
            {
                new ProductIdentity( DALDEVAN2D_CleanRegName, DALDEVAN2D_SLSid),
                new ProductIdentity( DALDEVAN3D_CleanRegName, DALDEVAN3D_SLSid),

                new ProductIdentity( eProductFamily.DALDEVANFloor, DALDEVANFloor_CleanRegName, DALDEVANFloor_SLSid),
                new ProductIdentity( eProductFamily.DALDEVANFloor, DALDEVANFloor_ES_Name, DALDEVANFloor_ES_SLSid),

                new ProductIdentity( DALDEVANFoundation_CleanRegName, DALDEVANFoundation_SLSid),
                new ProductIdentity( DALDEVANFoot_CleanRegName, DALDEVANFoot_SLSid),
                new ProductIdentity( DALDEVANBase_CleanRegName, DALDEVANBase_SLSid),
                new ProductIdentity( DALDEVANSection_CleanRegName, DALDEVANSection_SLSid),
                new ProductIdentity( DALDEVANConnection_CleanRegName, DALDEVANConnection_SLSid),
                new ProductIdentity( DALDEVANCalc_Name, DALDEVANCalc_SLSid),

                new ProductIdentity( ADAPT_Builder_RC_CleanRegName, ADAPT_Builder_RC_SLSid),
                new ProductIdentity( ADAPT_Builder_PT_CleanRegName, ADAPT_Builder_PT_SLSid),
                new ProductIdentity( ADAPT_Builder_Foundations_CleanRegName, ADAPT_Builder_Foundations_SLSid),
                new ProductIdentity( ADAPT_Builder_FELT3D_CleanRegName, ADAPT_Builder_FELT3D_SLSid),

                new ProductIdentity( ADAPT_PTRC_PTRC_CleanRegName, ADAPT_PTRC_PTRC_SLSid),
                new ProductIdentity( ADAPT_PTRC_RC_Plus_CleanRegName, ADAPT_PTRC_RC_Plus_SLSid),

                new ProductIdentity( ADAPT_ABI_CleanRegName, ADAPT_ABI_SLSid),
                new ProductIdentity( ADAPT_FELT2_CleanRegName, ADAPT_FELT2_SLSid)
            };

            // ToDictionary throws on a repeated key, so each code and each name in prodList must
            // be unique. A duplicate fails the static constructor and surfaces as
            // TypeInitializationException on first use of the class.
            _productDictByCode = prodList.ToDictionary(x=>x.Abbrev2, x=>x);
            _productDictByName = prodList.ToDictionary(x => x.Name, x => x);

            // Maps an RMS feature name back to its registry name, e.g. "DALDEVANFloorES" becomes
            // "DALDEVANFloor ES"; names not listed here are looked up unchanged.
            _rmsFeatureToProductName = new Dictionary<string, string>()
            {
                {DALDEVANFloor_ES_Name_RMS, DALDEVANFloor_ES_Name},
                {ADAPT_Builder_RC_Name_RMS, ADAPT_Builder_RC_CleanRegName },
                {ADAPT_Builder_PT_Name_RMS, ADAPT_Builder_PT_CleanRegName },
                {ADAPT_Builder_Foundations_Name_RMS, ADAPT_Builder_Foundations_CleanRegName},
                {ADAPT_Builder_FELT3D_Name_RMS, ADAPT_Builder_FELT3D_CleanRegName },
                {ADAPT_PTRC_RC_Plus_Name_RMS, ADAPT_PTRC_RC_Plus_CleanRegName }
            };

            // Only the Foundations USB name needs translating; every other USB name is looked up
            // as given.
            _usbFeatureToProductName = new Dictionary<string, string>()
            {
                { ADAPT_Builder_Foundations_Name_USB, ADAPT_Builder_Foundations_CleanRegName}
            };

        }

        #region Public Methods
        public static ProductIdentity GetProductFromRegistryName(string regProductName)
        {
            // Strips every ".NET" occurrence first, so "DALDEVANCalc.NET" resolves like
            // "DALDEVANCalc"; a null name throws NullReferenceException.
            var cleanName = regProductName.Replace(".NET", string.Empty);

            return GetProductFromName(cleanName);
        }

        public static ProductIdentity GetProductFromRMSfeatureName(string rmsFeatureName)
        {
            string cleanName;
            // Unmapped RMS names fall through unchanged; a null name makes TryGetValue throw
            // ArgumentNullException.
            if (!_rmsFeatureToProductName.TryGetValue(rmsFeatureName, out cleanName))
                cleanName = rmsFeatureName;

            return GetProductFromName(cleanName);
        }

        public static ProductIdentity GetProductFromUSBfeatureName(string usbFeatureName)
        {
            string cleanName;
            if (!_usbFeatureToProductName.TryGetValue(usbFeatureName, out cleanName))
                cleanName = usbFeatureName;

            return GetProductFromName(cleanName);
        }

        public static ProductIdentity GetProductFromName(string name)
        {
            ProductIdentity productIdent;

            if (_productDictByName.TryGetValue(name, out productIdent))
                return productIdent;

            return null;
        }

        /// <summary>
        /// Looks up by two-letter code, e.g. "RC" gives the entry registered under
        /// DALDEVANCalc_Name; unknown codes give null.
        /// </summary>
        public static ProductIdentity GetProductFromSLSid(string abbrev2)
        {
            ProductIdentity productIdent;

            if (_productDictByCode.TryGetValue(abbrev2, out productIdent))
                return productIdent;

            return null;
        }

        #endregion
    }
}
