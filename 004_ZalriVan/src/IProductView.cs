/*
 * Declares what a product view offers: refreshing, checking whether products are installed,
 * setting one or three license types for a named product, reading and writing the LS host and
 * query list, and console output.
 */
using ZalriVan.RegistryStore;

namespace ZalriVan
{
   public interface IProductView
   {
      void Refresh();
      int IsProductInstalled(string productName);
      bool AnyProductsInstalled();
      void UpdateLicenseTypeList3(string productName, eLicenseTypeReg licType1, eLicenseTypeReg licType2, eLicenseTypeReg licType3);
      void UpdateLicenseType(string productName, eLicenseTypeReg licType);
      void Update_LS_Host(string lsHostName);
      void Update_LS_QueryList(string qryListStr);
      string GetLSHost();
      string GetLSQueryList();
      void ToConsole();
   }
}
