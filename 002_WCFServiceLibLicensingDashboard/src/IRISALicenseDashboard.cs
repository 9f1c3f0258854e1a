/*
 * Defines a WCF service contract for reading the license type in use for a product and for
 * updating license types and RMS server entries; each update operation returns a bool.
 */
using ZalriVan;
using System.ServiceModel;

namespace WCF_ServiceLib.LicensingDashboard
{
    [ServiceContract]
    public interface IRISALicenseDashboard
    {
        [OperationContract]
        RegistryStore.eLicenseTypeReg GetLicenseTypeInUse(string productName);

        [OperationContract]
        bool UpdateLicenseType(string productName, RegistryStore.eLicenseTypeReg newLicenseType);
        
        /// <summary>
        /// Takes exactly three license types as separate parameters, not a collection.
        /// </summary>
        [OperationContract]
        bool UpdateLicenseTypeList(string productName, RegistryStore.eLicenseTypeReg licType1, RegistryStore.eLicenseTypeReg licType2, RegistryStore.eLicenseTypeReg licType3);

        [OperationContract]
        bool UpdateRMSServerList(string RMSServerList);

        [OperationContract]
        bool UpdateMostRecentlyUsedRMSserver(string RMSserverName);
    }
}
