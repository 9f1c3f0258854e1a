using System;
using System.Collections.Generic;
using ZalriVan.RegistryStore;

namespace ZalriVan
{
    /// <summary>
    /// One installed product as ProductView joins it: its machine-hive and user-hive entries and
    /// what the uninstall list tells of it.
    /// </summary>
    public class Product
    {
        public Product(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public RegistryProductLM ProductLM { get; internal set; }
        public RegistryProduct ProductCU { get; internal set; }
        public bool HasProductLM => ProductLM != null;
        public bool HasProductCU => ProductCU != null;
        public bool IsInstalled { get; internal set; }
        public string Version { get; internal set; }
        public string VersionMajorMinor { get; internal set; }
        public bool IsNetworkServer { get; internal set; }
        public bool IsCore15 { get; internal set; }
        public bool HasLicenseType { get; internal set; }
        public string UnInstallExe { get; internal set; }
        public string UnInstallArgList { get; internal set; }

        /// <summary>
        /// The user hive is written first, as RegistryDALDEVAN does for the server settings.
        /// </summary>
        public void UpdateLicenseType(eLicenseTypeReg licType)
        {
            ProductCU?.UpdateLicenseType(licType);
            ProductLM?.UpdateLicenseType(licType);
        }

        public void UpdateLicenseTypeList(List<eLicenseTypeReg> licTypeList)
        {
            ProductCU?.UpdateLicenseTypeList(licTypeList);
            ProductLM?.UpdateLicenseTypeList(licTypeList);
        }

        public void ToConsole()
        {
            Console.WriteLine("   " + Name + " " + Version + (IsInstalled ? " installed" : "") +
                (HasProductLM ? " HKLM" : "") + (HasProductCU ? " HKCU" : ""));
        }
    }
}
