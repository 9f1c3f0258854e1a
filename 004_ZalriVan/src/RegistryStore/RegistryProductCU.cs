/*
 * Writes license changes for a product under the current user's Software key, in the subkey named
 * by Name beneath the root key. Each update walks through Software, then the root key, then the
 * product key, and opens only the last of these writable. When any level is missing, the update
 * silently does nothing. The in-memory LicenseType and LicenseTypeList are not changed by either
 * update.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriVan.RegistryStore
{
	public class RegistryProductCU : RegistryProduct
	{
        #region update
        public override void UpdateLicenseType(eLicenseTypeReg newLicType)
        {
            RegistryKey HKCU = Microsoft.Win32.Registry.CurrentUser;
            RegistryKey softwareRegKey = HKCU.OpenSubKey("Software");

            if (softwareRegKey != null)
            {
                RegistryKey daldevanRegKey = softwareRegKey.OpenSubKey(RegistryDALDEVAN.RISArootKeyName);
                if (daldevanRegKey != null)
                {
                    // Opened writable, through the second argument, because SetValue follows; the
                    // outer keys are only read.
                    RegistryKey productRegKey = daldevanRegKey.OpenSubKey(Name, true);
                    if (productRegKey != null)
                    {
                        // Stores the enum name, e.g. "Subscription".
                        productRegKey.SetValue("License Type", newLicType.ToString("G"));
                        productRegKey.Close();
                    }
                    daldevanRegKey.Close();
                }
                softwareRegKey.Close();
            }
            HKCU.Close();
        }

        public override void UpdateLicenseTypeList(List<eLicenseTypeReg> newLicTypeList)
        {
           // Validation runs before any key is opened, so a bad list throws without touching the
           // registry.
           validate_LicenseTypeList(newLicTypeList);

            RegistryKey HKCU = Microsoft.Win32.Registry.CurrentUser;
            RegistryKey softwareRegKey = HKCU.OpenSubKey("Software");

            if (softwareRegKey != null)
            {
                RegistryKey daldevanRegKey = softwareRegKey.OpenSubKey(RegistryDALDEVAN.RISArootKeyName);
                if (daldevanRegKey != null)
                {
                    RegistryKey productRegKey = daldevanRegKey.OpenSubKey(Name, true);
                    if (productRegKey != null)
                    {
                        // Stored as comma-joined enum names, e.g. "Subscription,Key", which matches the
                        // comma split used when reading.
                        IEnumerable<string> newList = newLicTypeList.Select(x => x.ToString("G"));
                        productRegKey.SetValue("License Type List", string.Join(",", newList));
                        productRegKey.Close();
                    }
                    daldevanRegKey.Close();
                }
                softwareRegKey.Close();
            }
            HKCU.Close();
        }
        #endregion

        /// <summary>
        /// The product's name comes from productRegKey's path relative to parentRegKey.
        /// </summary>
        internal RegistryProductCU(RegistryKey parentRegKey, RegistryKey productRegKey)
            : base(eRegistryHive.HKCU, parentRegKey, productRegKey)
        {

        }
	}
}
