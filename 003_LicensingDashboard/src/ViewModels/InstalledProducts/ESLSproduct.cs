/*
 * Product license state, and a none, single or multiple USB key count.
 */
namespace LicensingDashboard.ViewModels.InstalledProducts {

   public enum eSLSlicenseState { Unknown, ProductLicensed }
   public enum eUSBKeyCount { None, Single, Multiple }
}
