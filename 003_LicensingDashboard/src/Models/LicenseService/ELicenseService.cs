/*
 * Declares the licensing-service contract and the enums for dashboard operations, dashboard lookup
 * results, navigation targets, request kinds, response outcomes and license types.
 */
using System;

namespace LicensingDashboard.Models.LicenseService {

   public interface ILicenseService {
      /// <summary>
      /// Raised with the number of requests queued or in progress.
      /// </summary>
      event Action<int>  LicensingBusyCount;
      void AddRequest(LicenseServiceRequest rqst, string from = null);
      void RequestStop();
   }


   public enum eDashboardOp { None, GoToFunction, UpdServerList, UpdLicenseType, UpdLicenseTypeList }

   public enum eFindDashboard { Success, InvalidInput, FolderNotFound, ExeNotFound }

   public enum eGoToFunctionID { None, ChangeLicenseType, ServerBrowser }

   public enum eLicenseResp { Unknown, OK, UpdateFailed, Timeout, ServiceExcp, Excp }

   public enum eLicenseRqst { Unknown, GetLicenseTypeInUse, UpdateLicenseType, UpdateLicenseTypeList, UpdateRMSserverList }

   public enum eLicenseType { None, Subscription, Network, Key }
}
