/*
 * Turns a dashboard LicenseServiceRequest into a LicensingDashboardRequest and gets it applied to
 * the registry. AddRequest fills the request with the current SLS session and the chosen
 * operation. When App.IsAdmin is set, it hands the request to App.UpdateRegistry and publishes any
 * response through the event aggregator on the UI thread. Otherwise it writes the request to a
 * file and restarts this executable elevated, passing that file's path. ApplyToRegistry is the
 * static step that carries out a request through the licensing service class, and the two map
 * methods convert license types between the registry enum and the dashboard enum.
 */
using Caliburn.Micro;
using RMS_WrapperLib.Helpers;
using ZalriVan;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using WCF_ServiceLib.LicensingDashboard;

namespace LicensingDashboard.Models.LicenseService
{
    public class LicenseServiceLocal : ILicenseService
    {
        public event Action<int> LicensingBusyCount;

        readonly IEventAggregator _evtAgg;

        public LicenseServiceLocal(IEventAggregator evtAgg)
        {
            _evtAgg = evtAgg;
        }

        public void RequestStop()
        {
            // nothing to do
        }

        public void AddRequest(LicenseServiceRequest rqst, string from = null)
        {
            var fromStr = (from == null ? string.Empty : "from " + from);

            LicensingDashboardRequest dr;
            // The four-argument constructor is used only when both App.SlsUser and App.SlsLicenses
            // are set, and it also reads SelectedCompany.Key. If either is null, the request
            // carries no credentials and SLSUser_LoggedIn stays false.
            dr = App.SlsUser == null || App.SlsLicenses == null
            ? new LicensingDashboardRequest()
            : new LicensingDashboardRequest(App.SlsUser.AuthToken, App.SlsUser.ProfileJson, App.SlsUser.Username,
                App.SlsLicenses.SelectedCompany.Key);

            switch (rqst.RqstType)
            {
                case eLicenseRqst.UpdateLicenseType:
                    dr.Store_UpdateLicenseTypeInfo(rqst.ProductName, mapLicenseType(rqst.LicType));
                    break;
                case eLicenseRqst.UpdateLicenseTypeList:
                    // Example: a LicTypeList of [Network] becomes [Network, None, None]. A list
                    // with more than three entries makes the indexer throw
                    // ArgumentOutOfRangeException.
                    var junoList = new List<RegistryStore.eLicenseTypeReg>(3)
                        {RegistryStore.eLicenseTypeReg.None, RegistryStore.eLicenseTypeReg.None, RegistryStore.eLicenseTypeReg.None};
                    // JunoRequest enum rquires exactly 3 so we have to fill in the blanks
                    for (var i = 0; i < rqst.LicTypeList.Count; i++) junoList[i] = rqst.LicTypeList[i];
                    dr.Store_UpdateLicenseTypeListInfo(rqst.ProductName,
                        mapLicenseType(junoList[0]),
                        mapLicenseType(junoList[1]),
                        mapLicenseType(junoList[2]));
                    break;
                case eLicenseRqst.UpdateRMSserverList:
                    dr.Store_UpdateServerListInfo(rqst.RMSserverNamesList);
                    break;
                // The request keeps its default DashboardOp and still goes through the admin or
                // relaunch branch below.
                case eLicenseRqst.GetLicenseTypeInUse:
                    // registry licensing info is fetched by LicenseLocalService along with the products
                    break;
                default:
                    // thisLocationStr supplies the class, this member's name and the caller line,
                    // so the message shows where the bad type was rejected.
                    throw new ArgumentOutOfRangeException(thisLocationStr() + " Invalid RequestType: " + rqst.RqstType.ToString());
            }

            // An elevated process applies the change in place. A non-elevated one cannot write, so
            // it hands the request to a new elevated instance.
            if (App.IsAdmin)
            {
                App.UpdateRegistry(dr);
                var licsvcRqst = App.GetUpdateRegistryResponse();
                if (licsvcRqst != null)
                {
                    // A null response publishes nothing.
                    _evtAgg.BeginPublishOnUIThread(licsvcRqst);
                }
            }
            else
            {
                launchAgainWithPrivs(dr);
            }
        }



        /// <summary>
        /// The file is written before the new process starts, so the elevated instance finds the
        /// request on the path given in its argument. The executable started is this assembly's own
        /// location. The "runas" verb with UseShellExecute asks Windows for elevation. The current
        /// process is killed right after the start, so nothing after Process.Start runs in it.
        /// </summary>
        void launchAgainWithPrivs(LicensingDashboardRequest dr)
        {
            // save the request to a location where recognizing app will find it
            dr.SerializeToFile();

            var dashAssy = typeof(LicenseServiceLocal).Assembly;

            var psi = new ProcessStartInfo
            {
                Arguments = LicensingDashboardRequest.SerializationFileName.Dq(),
                FileName = dashAssy.Location,
                UseShellExecute = true,
                Verb = "runas"
            };
            // Close this running instance; a new one will be opened with Administrative privileges.
            Application.Current.MainWindow.Close();
            Process.Start(psi);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Applies an update request through the licensing service's own implementation, the code
        /// the pipe serves, and answers OK or UpdateFailed. Other requests (None, GoToFunction)
        /// change nothing and answer null.
        /// </summary>
        public static LicenseServiceResponse ApplyToRegistry(LicensingDashboardRequest dr)
        {
            // Each handled op sets ok from the service call's bool result. The default branch
            // returns before any response object is built.
            var svc = new RISALicenseDashboard();
            bool ok;
            switch (dr.DashboardOp)
            {
                case eDashboardOp.UpdServerList:
                    ok = svc.UpdateRMSServerList(dr.ServerList);
                    break;
                case eDashboardOp.UpdLicenseType:
                    ok = svc.UpdateLicenseType(dr.ProductName, MapLicenseType(dr.LicenseType1));
                    break;
                case eDashboardOp.UpdLicenseTypeList:
                    ok = svc.UpdateLicenseTypeList(dr.ProductName, MapLicenseType(dr.LicenseType1),
                        MapLicenseType(dr.LicenseType2), MapLicenseType(dr.LicenseType3));
                    break;
                default:
                    return null;
            }
            // The original request is rebuilt from dr through TranslateLicenseDashboardRequest, so
            // the response can be matched to what was asked. For example, ok = false gives
            // Response UpdateFailed and BoolResp false.
            return new LicenseServiceResponse(LicenseServiceRequest.TranslateLicenseDashboardRequest(dr), "LicenseServiceLocal.ApplyToRegistry")
            {
                Response = ok ? eLicenseResp.OK : eLicenseResp.UpdateFailed,
                BoolResp = ok
            };
        }

        /// <summary>
        /// Maps registry license types to dashboard license types one to one for None,
        /// Subscription, Network and Key. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        static eLicenseType mapLicenseType(RegistryStore.eLicenseTypeReg ltReg)
        {
            switch (ltReg)
            {
                case RegistryStore.eLicenseTypeReg.None:
                    return eLicenseType.None;
                case RegistryStore.eLicenseTypeReg.Subscription:
                    return eLicenseType.Subscription;
                case RegistryStore.eLicenseTypeReg.Network:
                    return eLicenseType.Network;
                case RegistryStore.eLicenseTypeReg.Key:
                    return eLicenseType.Key;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ltReg), ltReg, null);
            }
        }

        /// <summary>
        /// The inverse of mapLicenseType, used when a deserialized request is applied to the
        /// registry. Values outside the four known members throw.
        /// </summary>
        public static RegistryStore.eLicenseTypeReg MapLicenseType(eLicenseType ltLdr)
        {
            switch (ltLdr)
            {
                case eLicenseType.None:
                    return RegistryStore.eLicenseTypeReg.None;
                case eLicenseType.Subscription:
                    return RegistryStore.eLicenseTypeReg.Subscription;
                case eLicenseType.Network:
                    return RegistryStore.eLicenseTypeReg.Network;
                case eLicenseType.Key:
                    return RegistryStore.eLicenseTypeReg.Key;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ltLdr), ltLdr, null);
            }
        }





        /// <summary>
        /// The compiler fills memberName and sourceLineNumber at each call site. A call from
        /// AddRequest yields "LicenseServiceLocal.AddRequest, line N", where GetType() gives the
        /// runtime class name.
        /// </summary>
        string thisLocationStr([CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return $"{GetType().Name}.{memberName}, line {sourceLineNumber}";
        }


    }

}
