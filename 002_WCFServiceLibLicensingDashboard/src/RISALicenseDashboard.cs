using System;
using ZalriVan;

namespace WCF_ServiceLib.LicensingDashboard
{
    /// <summary>
    /// The pipe service's operations, each done through a ProductView read afresh from the registry.
    /// The dashboard calls the same class in-process when it runs elevated.
    /// </summary>
    public class RISALicenseDashboard : IRISALicenseDashboard
    {
        public RegistryStore.eLicenseTypeReg GetLicenseTypeInUse(string productName)
        {
            return new ProductView().GetLicenseTypeList(productName).LicenseType1;
        }

        public bool UpdateLicenseType(string productName, RegistryStore.eLicenseTypeReg newLicenseType)
        {
            return update(productName, pv => pv.UpdateLicenseType(productName, newLicenseType));
        }

        public bool UpdateLicenseTypeList(string productName, RegistryStore.eLicenseTypeReg licType1, RegistryStore.eLicenseTypeReg licType2, RegistryStore.eLicenseTypeReg licType3)
        {
            return update(productName, pv => pv.UpdateLicenseTypeList3(productName, licType1, licType2, licType3));
        }

        public bool UpdateRMSServerList(string RMSServerList)
        {
            return update(null, pv => pv.Update_LS_QueryList(RMSServerList));
        }

        public bool UpdateMostRecentlyUsedRMSserver(string RMSserverName)
        {
            return update(null, pv => pv.Update_LS_Host(RMSserverName));
        }

        /// <summary>
        /// False for an unknown product, and for a refused value or any other exception (such as the
        /// machine hive without admin rights), so true means the registry now holds what was asked.
        /// </summary>
        bool update(string productName, Action<IProductView> write)
        {
            try
            {
                var pv = new ProductView();
                if (productName != null && pv.GetProductAnyVersion(productName) == null) return false;
                write(pv);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
