namespace LicensingDashboard.Models.Product.Identity {

   /// <summary>These should match values in WCF_ServiceLib.LicensingDashboard.ESLSproduct of 
   /// LicensingDashbaordSettings.services</summary>
   public enum eProductFamily {
      None, 
      /// <summary>
      /// Must stay in line with the product values in the service library named above.
      /// </summary>
      DALDEVANFloor
   }

}  // namespace
