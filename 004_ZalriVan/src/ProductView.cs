/*
 * Builds an in-memory list of products from the registry data in a RegistryDALDEVAN instance and
 * answers installation and license-type queries against it. Refresh creates a fresh
 * RegistryDALDEVAN and rebuilds ProductsList. It starts from the HKLM product keys, each paired
 * with its HKCU counterpart by name and major.minor version, then adds uninstall entries the first
 * pass did not match. Every update method writes through a Product or through Reg and then calls
 * Refresh, so the list is replaced rather than edited. Product objects fetched before an update
 * keep their old values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriVan.RegistryStore;

namespace ZalriVan
{
    public class ProductView : IProductView
    {
        #region Properties
        public RegistryDALDEVAN Reg { get; private set; }

        public List<Product> ProductsList { get; private set; }
        #endregion

        #region Constructor
        public ProductView()
        {
            // The constructor reads the registry at once, so a new instance can be used without a
            // separate load call.
            Refresh();
        }
        #endregion

        #region Public Methods
        public void Refresh()
        {
            Reg = new RegistryDALDEVAN();
            // A new list instead of Clear(), so a list obtained earlier from ProductsList keeps
            // the previous snapshot.
            ProductsList = new List<Product>();
            buildProductsDict();
        }

        /// <summary>
        /// Fixed three-slot form of a product's license types; eLicenseTypeReg.None marks an unused
        /// slot, and the update methods drop such slots before writing.
        /// </summary>
        public struct LicenseTypeList
        {
            public eLicenseTypeReg LicenseType1 { get; set; }
            public eLicenseTypeReg LicenseType2 { get; set; }
            public eLicenseTypeReg LicenseType3 { get; set; }
        }

        public bool AnyProductsInstalled()
        {
            return ProductsList.Any(x => x.IsInstalled);
        }

        public bool AnyProductsInstalled(eRegistryHive rh)
        {
            // Only HKCU and HKLM are handled; any other hive value falls through to the exception.
            switch (rh)
            {
                case eRegistryHive.HKCU: return ProductsList.Any(x => x.IsInstalled && x.HasProductCU);
                case eRegistryHive.HKLM: return ProductsList.Any(x => x.IsInstalled && x.HasProductLM);
            }
            throw new ApplicationException();
        }

        public LicenseTypeList GetLicenseTypeList(string productName)
        {
            // Uses the first product with this name whatever its version and prefers its HKLM data
            // over HKCU; an unknown name, or a product with neither, gives None in all three
            // slots.
            var prod = GetProductAnyVersion(productName);
            if (prod != null)
            {
                if (prod.HasProductLM) return getLicenseTypeList(prod.ProductLM);
                if (prod.HasProductCU) return getLicenseTypeList(prod.ProductCU);
            }
            return emptyLicenseTypeList();
        }

        /// <summary>
        /// Fills the slots in order from the registry product's list and ignores entries past the
        /// third; an empty list falls back to the single LicenseType value. Example: list [A, B]
        /// gives A, B, None; an empty list with LicenseType A gives A, None, None.
        /// </summary>
        private LicenseTypeList getLicenseTypeList(RegistryProduct rp)
        {
            LicenseTypeList ltl = emptyLicenseTypeList();

            if (rp.LicenseTypeList.Count == 0)
            {
                ltl.LicenseType1 = rp.LicenseType;
            }
            else
            {
                ltl.LicenseType1 = rp.LicenseTypeList[0];
                if (rp.LicenseTypeList.Count > 1) ltl.LicenseType2 = rp.LicenseTypeList[1];
                if (rp.LicenseTypeList.Count > 2) ltl.LicenseType3 = rp.LicenseTypeList[2];
            }
            return ltl;
        }

        private LicenseTypeList emptyLicenseTypeList()
        {
            return new LicenseTypeList
            {
                LicenseType1 = eLicenseTypeReg.None,
                LicenseType2 = eLicenseTypeReg.None,
                LicenseType3 = eLicenseTypeReg.None
            };
        }

        public Product GetProductAnyVersion(string productName)
        {
            // Exact name match, first hit in list order, so HKLM-derived entries win over those
            // added from the uninstall list; null if none matches.
            return ProductsList.FirstOrDefault(x => x.Name == productName);
        }

        /// <summary>
        /// Returns 1 when installed and 0 otherwise, an unknown name included.
        /// </summary>
        public int IsProductInstalled(string productName)
        {
            var prod = GetProductAnyVersion(productName);
            if (prod == null) return 0;
            return prod.IsInstalled ? 1 : 0;
        }

        public void UpdateLicenseTypeList(string productName, LicenseTypeList licTypeStruct)
        {
            var prod = GetProductAnyVersion(productName);
            if (prod == null) return;
            // None slots are dropped and the rest compacted, so (A, None, C) is written as [A, C];
            // an unknown product name returns without writing or refreshing.
            var list = new List<eLicenseTypeReg>();
            if (licTypeStruct.LicenseType1 != eLicenseTypeReg.None) list.Add(licTypeStruct.LicenseType1);
            if (licTypeStruct.LicenseType2 != eLicenseTypeReg.None) list.Add(licTypeStruct.LicenseType2);
            if (licTypeStruct.LicenseType3 != eLicenseTypeReg.None) list.Add(licTypeStruct.LicenseType3);

            prod.UpdateLicenseTypeList(list);

            // Rebuilds the whole snapshot so ProductsList reflects what was just written.
            Refresh();
        }

        /// <summary>
        /// Same as UpdateLicenseTypeList, with the three slots passed as separate arguments.
        /// </summary>
        public void UpdateLicenseTypeList3(string productName, eLicenseTypeReg licType1, eLicenseTypeReg licType2, eLicenseTypeReg licType3)
        {
            var prod = GetProductAnyVersion(productName);
            if (prod == null) return;
            var list = new List<eLicenseTypeReg>();
            if (licType1 != eLicenseTypeReg.None) list.Add(licType1);
            if (licType2 != eLicenseTypeReg.None) list.Add(licType2);
            if (licType3 != eLicenseTypeReg.None) list.Add(licType3);

            prod.UpdateLicenseTypeList(list);

            Refresh();
        }

        public void UpdateLicenseType(string productName, eLicenseTypeReg licType)
        {
            var prod = GetProductAnyVersion(productName);
            if (prod == null) return;

            prod.UpdateLicenseType(licType);

            Refresh();
        }

        public string GetLSHost()
        {
            return Reg.HiveLM.LS_Host;
        }

        public string GetLSQueryList()
        {
            // Entries are joined with '~', the separator Update_LS_QueryList splits on, so the
            // string round-trips through that method.
            return string.Join("~", Reg.HiveLM.LS_Query_List);
        }

        public void Update_LS_Host(string lsHostName)
        {
            Reg.Update_LS_Host(lsHostName);
            Refresh();
        }

        public void Update_LS_QueryList(string qryListStr)
        {
            var qryList = new List<string>();
            // Splits on '~' and trims each entry, so "a ~ b" becomes [a, b]; empty entries are
            // kept, so "a~~b" gives three entries with an empty middle one.
            var qryListArr = qryListStr.Split("~".ToCharArray())
                .Select(x => x.Trim())
                .ToArray();
            qryList.AddRange(qryListArr);
            Reg.Update_LS_Query_List(qryList);
            Refresh();
        }

        public void ToConsole() 
        {
            Console.WriteLine("Product List:");
            foreach (var p in ProductsList) p.ToConsole();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Appends to ProductsList and expects it empty and Reg freshly loaded, as Refresh arranges
        /// just before calling it.
        /// </summary>
        void buildProductsDict()
        {
            foreach (var prodLM in Reg.HiveLM.RegistryProductList)
            {
                var prodLM_Temp = prodLM as RegistryProductLM;
                // A product counts as installed only when its HKLM entry has a non-empty
                // InstallGUID.
                var prod = new Product(prodLM.Name)
                {
                    ProductLM = prodLM_Temp,
                    IsInstalled = !String.IsNullOrEmpty(prodLM_Temp.InstallGUID),
                    Version = prodLM_Temp.Version,
                    VersionMajorMinor = prodLM_Temp.VersionMajorMinor
                };

                // The HKCU twin must match both name and major.minor. Without a twin, only
                // IsNetworkServer is derived, from the name. With a twin, ProductCU, IsCore15 and
                // HasLicenseType are set, the last true if either hive has a nonzero license type.
                var rp = Reg.HiveCU.RegistryProductList
                    .FirstOrDefault(x => x.Name == prodLM.Name && x.VersionMajorMinor == prodLM.VersionMajorMinor);
                if (rp == null)
                {
                    prod.IsNetworkServer = prodLM_Temp.Name.Contains("Network Server");
                }
                else
                {
                    prod.ProductCU = rp;
                    prod.IsCore15 = true;
                    prod.HasLicenseType = prodLM_Temp.LicenseType != 0 || rp.LicenseType != 0;
                }
                // The uninstall command is fetched only for installed products; others leave
                // UnInstallExe unset.
                if (prod.IsInstalled) prod.UnInstallExe = prodLM_Temp.GetUnInstallString();
                ProductsList.Add(prod);
            }

            // Second pass: uninstall entries already covered by an HKLM product of the same name
            // and major.minor are skipped; the rest are added as installed.
            var pOldList = RegistryHiveLM.GetDALDEVANProductsFromUnInstallList();
            foreach (var pOld in pOldList)
            {
                var p = ProductsList.FirstOrDefault(x => x.Name == pOld.Name && x.VersionMajorMinor == pOld.VersionMajorMinor);
                if (p != null) continue;

                var p2 = new Product(pOld.Name) { IsInstalled = true };
                // Splits the uninstall string at its first and last double quote: for "setup.exe"
                // /x, UnInstallExe becomes "setup.exe" with the quotes kept and UnInstallArgList
                // becomes /x. With fewer than two quotes both stay unset.
                var p1 = pOld.UnInstallString.IndexOf("\"");
                var p2s = pOld.UnInstallString.LastIndexOf("\"");
                if (p1 >= 0 && p2s > p1)
                {
                    p2.UnInstallExe = pOld.UnInstallString.Substring(p1, p2s - p1 + 1);
                    p2.UnInstallArgList = pOld.UnInstallString.Substring(p2s + 1).Trim();
                }
                p2.Version = pOld.Version;
                p2.VersionMajorMinor = pOld.VersionMajorMinor;

                // Registry product keys are matched on the first word of the uninstall display
                // name, so "Foo Bar" looks up "Foo" with the same major.minor in HKCU and then in
                // HKLM; either lookup may find nothing.
                var pOldShortName = pOld.Name.Split(' ')[0];

                var rp = Reg.HiveCU.RegistryProductList
                    .FirstOrDefault(x => x.Name == pOldShortName && x.VersionMajorMinor == pOld.VersionMajorMinor);
                if (rp != null) p2.ProductCU = (rp as RegistryProductCU);

                rp = Reg.HiveLM.RegistryProductList
                    .FirstOrDefault(x => x.Name == pOldShortName && x.VersionMajorMinor == pOld.VersionMajorMinor);
                if (rp != null) p2.ProductLM = (rp as RegistryProductLM);

                ProductsList.Add(p2);
            }
        }
        #endregion 
    }
}
