namespace LicensingDashboard.Models.Requests {

   /// <summary>
   /// Screen changes the dashboard can be asked to make.
   /// </summary>
   public enum eScreenControlRequest { None, 
      
      LoginDialog,
      
      OtherDialog,
      
      /// <summary>LogingSessionStatus view is active, so go to KeyManager view</summary>
      ToKeyManager, 

      /// <summary>Going to RMS server browser? Probably via dev shortcut</summary>
      ToRMS

   }

}  // LicensingDashboard.Models.Requests namespace
