/*
 * Holds the outcome of one licensing request: the original request, a result code, the value the
 * service returned and any exception. Each response starts as Unknown with license type None, and
 * IsOK is true only for OK.
 */
namespace LicensingDashboard.Models.LicenseService {
   using System;
   using ZalriVan;


   /// <summary>Response from LicenseService after completing the request</summary>
   public class LicenseServiceResponse {
      public LicenseServiceRequest Rqst { get; private set; }
      public eLicenseResp Response { get; set; }
      /// <summary>
      /// Raw result of update calls; queries for the license type leave it false.
      /// </summary>
      public bool BoolResp { get; set; }
      public RegistryStore.eLicenseTypeReg  LicenseType { get; set; }
      public Exception  Excp { get; set; }
      public string  Loc { get; set; }
      public bool IsOK { get => Response == eLicenseResp.OK; }
      public bool HasExcp { get => Excp != null; }


      public LicenseServiceResponse(LicenseServiceRequest rqst, string loc) {
         Rqst = rqst;
         Response = eLicenseResp.Unknown;
         LicenseType = RegistryStore.eLicenseTypeReg.None;
         Loc = loc;
      } // LicenseServiceResponse
   } // class LicenseServiceResponse
} // namespace
