/*
 * Who asked for USB keys, and the kinds of Sentinel RMS and USB-key requests.
 */
namespace LicensingDashboard.Models.Sentinel {


   public enum eGetUSBkeysRequestor { None, Upgrade, Remove, Return }

   public enum eSentinelRqst { Unknown, AllRMSServers, RMSServerFeatures, USBgetKeys, USBGetLockingCodes,
      USBrusUnInstall, USBrusPassword, USBrusReturnCode, USBsetKey }
}
