namespace LicensingDashboard.Models.LicenseService {
   using System.Collections.Generic;
   using System.Linq;
   using LicensingDashboard.Models.Sentinel.RMS;
   using ZalriVan;


   /// <summary>
   /// Requests the Licensing Service hosted in WCF_daldevan_licensing to carry out updates requested in this dashboard
   /// </summary>
   public class LicenseServiceRequest {
      public eLicenseRqst RqstType { get; }
      public string ProductName { get; set; }
      public RegistryStore.eLicenseTypeReg  LicType { get; }
      public List<RegistryStore.eLicenseTypeReg>  LicTypeList { get; }
      public string  RMSserverNamesList { get; set; }
      public List<ServerRMS>  RMSserverList { get; set; }


      /// <summary>
      /// Used when a product asks for its license type when it starts up
      /// </summary>
      public static LicenseServiceRequest Request_LicenseTypeInUse(string productName) {
         return new LicenseServiceRequest(eLicenseRqst.GetLicenseTypeInUse, productName);
      } // Request_LicenseTypeInUse


      /// <summary>
      /// Builds a server-list update. The list must not be null, because the names are joined
      /// straight away.
      /// </summary>
      public static LicenseServiceRequest Request_UpdateRMSServerList(List<ServerRMS> rmsServerList) {
         return new LicenseServiceRequest(eLicenseRqst.UpdateRMSserverList, rmsServerList);
      } // Request_UpdateRMSServerList


      public static LicenseServiceRequest TranslateLicenseDashboardRequest(LicensingDashboardRequest ldr) {
         switch (ldr.DashboardOp) {
         case eDashboardOp.UpdServerList:
            return new LicenseServiceRequest(eLicenseRqst.UpdateRMSserverList, (string)null) { RMSserverNamesList = ldr.ServerList };
         case eDashboardOp.UpdLicenseType:
            return new LicenseServiceRequest(ldr.ProductName, LicenseServiceLocal.MapLicenseType(ldr.LicenseType1));
         case eDashboardOp.UpdLicenseTypeList:
            var ltList = new List<RegistryStore.eLicenseTypeReg>();
            // None entries are left out, so the list holds 0 to 3 types, in slot order.
            if (ldr.LicenseType1 != eLicenseType.None)
               ltList.Add(LicenseServiceLocal.MapLicenseType(ldr.LicenseType1));
            if (ldr.LicenseType2 != eLicenseType.None)
               ltList.Add(LicenseServiceLocal.MapLicenseType(ldr.LicenseType2));
            if (ldr.LicenseType3 != eLicenseType.None)
               ltList.Add(LicenseServiceLocal.MapLicenseType(ldr.LicenseType3));
            return new LicenseServiceRequest(ldr.ProductName, ltList);
         default:
            // Only UpdServerList, UpdLicenseType and UpdLicenseTypeList map to service requests.
            // GoToFunction and None land here.
            throw new System.ArgumentOutOfRangeException();
         }
      } // TranslateLicenseDashboardRequest
      // ==============================   P R I V A T E   ==============================
      // only create new licensing requests by calling the public static methods


      LicenseServiceRequest(eLicenseRqst rqstType, string str) {
         // LicType stays at its default and LicTypeList stays null for requests made this way.
         this.RqstType = rqstType;
         this.ProductName = str;
      } // LicenseServiceRequest


      LicenseServiceRequest(eLicenseRqst rqstType, List<ServerRMS> rmsServerList) {
         this.RqstType = rqstType;
         RMSserverList = rmsServerList;
         // Server names are joined with '~'. Example: names A and B give "A~B". A null list throws
         // here.
         RMSserverNamesList = string.Join('~'.ToString(), rmsServerList.Select(x => x.ServerName));
      } // LicenseServiceRequest for RMS server updates


      public LicenseServiceRequest(string productName, RegistryStore.eLicenseTypeReg updatedLicType) {
         this.RqstType = eLicenseRqst.UpdateLicenseType;
         this.ProductName = productName;
         this.LicType = updatedLicType;
         // The single type is also stored as a one-item list, so LicTypeList is set for this
         // request type too.
         this.LicTypeList = new List<RegistryStore.eLicenseTypeReg> { updatedLicType };
      } // LicenseServiceRequest


      public LicenseServiceRequest(string productName, List<RegistryStore.eLicenseTypeReg> updatedLicTypeList) { 
         this.RqstType = eLicenseRqst.UpdateLicenseTypeList;
         this.ProductName = productName;
         this.LicTypeList = updatedLicTypeList;
      } // LicenseServiceRequest for combination of Key, Network, and/or Subscription
   } // class LicenseServiceRequest
} // namespace
