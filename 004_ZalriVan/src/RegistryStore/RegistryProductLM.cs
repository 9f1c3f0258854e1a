/*
 * Machine-wide counterpart of the current-user product. It makes the same license writes, but
 * under the local machine's SOFTWARE key, and adds install and revision identifiers and an
 * uninstall command that is read lazily. UnInstallString reads the registry on first access
 * through GetUnInstallString and keeps the result. LightClone makes a copy that carries only the
 * name.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriVan.RegistryStore
{
	public class RegistryProductLM : RegistryProduct
	{
        #region update
        public override void UpdateLicenseType(eLicenseTypeReg newLicType)
        {
            RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
            RegistryKey softwareRegKey = HKLM.OpenSubKey("SOFTWARE");

            if (softwareRegKey != null)
            {
                RegistryKey daldevanRegKey = softwareRegKey.OpenSubKey(RegistryDALDEVAN.RISArootKeyName);
                if (daldevanRegKey != null)
                {
                    RegistryKey productRegKey = daldevanRegKey.OpenSubKey(Name, true);
                    if (productRegKey != null)
                    {
                        productRegKey.SetValue("License Type", newLicType.ToString("G"));
                        productRegKey.Close();
                    }
                    daldevanRegKey.Close();
                }
                softwareRegKey.Close();
            }
            HKLM.Close();
        }

        public override void UpdateLicenseTypeList(List<eLicenseTypeReg> newLicTypeList)
        {
            // An invalid list throws here, before any registry access.
            validate_LicenseTypeList(newLicTypeList);

            RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
            RegistryKey softwareRegKey = HKLM.OpenSubKey("SOFTWARE");

            if (softwareRegKey != null)
            {
                RegistryKey daldevanRegKey = softwareRegKey.OpenSubKey(RegistryDALDEVAN.RISArootKeyName);
                if (daldevanRegKey != null)
                {
                    RegistryKey productRegKey = daldevanRegKey.OpenSubKey(Name, true);
                    if (productRegKey != null)
                    {
                        IEnumerable<string> newList = newLicTypeList.Select(x => x.ToString("G"));
                        productRegKey.SetValue("License Type List", string.Join(",", newList));
                        productRegKey.Close();
                    }
                    daldevanRegKey.Close();
                }
                softwareRegKey.Close();
            }
            HKLM.Close();
        }
        #endregion

        public string InstallGUID { get; internal set; }
        public string RevisionGUID { get; internal set; }
        private string _unInstallString;
        public string UnInstallString { get
            {
                // A null result, as when the entry is missing, isn't cached, so each later read
                // queries the registry again. Assigning a value skips the lookup.
                if (_unInstallString == null)
                {
                    _unInstallString = GetUnInstallString();
                }

                return _unInstallString;
            } // get
            set
            {
                _unInstallString = value;
            }
        } 

        /// <summary>
        /// Builds a product with no registry key behind it.
        /// </summary>
        internal RegistryProductLM(string name)
            : base(eRegistryHive.HKLM, name)
        {

        }

        internal RegistryProductLM(RegistryKey parentRegKey, RegistryKey productRegKey)
            :base(eRegistryHive.HKLM, parentRegKey, productRegKey)
        {
        }

        internal RegistryProductLM LightClone()
        {
            // The name-only constructor receives null, and the initializer then sets Name. License
            // type starts at None and the list starts empty, while the paths, version and
            // identifiers stay null.
            RegistryProductLM cloned = new RegistryProductLM(null) { Name = this.Name };
            return cloned;
        }

        /// <summary>
        /// Reads the uninstall entry under WOW6432Node, the 32-bit registry view, using InstallGUID
        /// as the subkey name. Returns null when the entry or its value is absent, or InstallGUID is unset.
        /// </summary>
        public string GetUnInstallString()
        {
            string unInstallString = null;

            RegistryKey HKLM = Microsoft.Win32.Registry.LocalMachine;
            RegistryKey unRegKey = HKLM.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            // InstallGUID is checked before the lookup because OpenSubKey throws on a null name.
            RegistryKey guidRegKey = InstallGUID == null ? null : unRegKey?.OpenSubKey(InstallGUID);
            if (guidRegKey != null)
            {
                object val = guidRegKey.GetValue("UninstallString");
                if (val != null) unInstallString = val.ToString();
                guidRegKey.Close();
            }
            // Closed with a null-conditional because the Uninstall key itself may not exist.
            unRegKey?.Close();
            HKLM.Close();

            return unInstallString;
        }
    }
}
