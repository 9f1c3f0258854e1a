/*
 * Static entry points for the native RMS_Wrapper calls: initialization, server discovery, and
 * reading one server's feature list. A shared static IsInitialized flag lets each entry point, and
 * RMS_Server, initialize on demand. GetFeaturesAsync cleans up when it finishes, so the next call
 * initializes again. Native calls run inside Task.Run so the caller's thread is not blocked. Their
 * return codes are mapped into the status enums of RMSServers or RMSServerFeatures, and any code
 * without a case leaves the status at Unknown.
 */
using static RMS_Wrapper.RMS_Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RMS_WrapperLib
{
    public class RMS_DALDEVAN
    {
        /// <summary>
        /// IsInitialized is set only after both native calls return, so an exception from either
        /// one leaves it false.
        /// </summary>
        public static void InitRMS()
        {
            RMS_Wrapper.RMS_Wrapper.VLSerrorHandle(0);
            RMS_Wrapper.RMS_Wrapper.VLSinitialize();

            IsInitialized = true;
        }

        /// <summary>
        /// Shared by every caller in the process and changed only by InitRMS and CleanupRMS.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        public static void CleanupRMS()
        {
            RMS_Wrapper.RMS_Wrapper.VLScleanup();

            IsInitialized = false;
        }

        /// <summary>
        /// Discovers servers and returns their names with a discovery status. When flagRISAservers
        /// is true, it also queries details for each server before returning.
        /// </summary>
        public static async Task<RMSServers> GetServerInfoAsync(bool flagRISAservers = true)
        {
            if (!IsInitialized)
                InitRMS();

            // Receives the discovered server names as one space-separated string.
            var sbServerList = new StringBuilder(1000);
            RMSServers serverInfo = new RMSServers();

            uint lmStatus = 0;
            // lmStatus is assigned inside the lambda and read only after the await completes.
            await Task.Run(() =>
            {
                lmStatus = RMS_Wrapper.RMS_Wrapper.VLSdiscover(null, null, null, 1000, sbServerList, 0, null);
            });

            eLmStatusServer statusServer = (eLmStatusServer)lmStatus;

            switch (statusServer)
            {
                case eLmStatusServer.LM_NO_ERROR:
                    {
                        serverInfo.Status = eGetServerStatus.Success;
                        // Splits on single spaces and drops blank entries, so "A  B " yields ["A",
                        // "B"].
                        var serverNames = sbServerList.ToString().Split(' ').Where(x => x.Trim().Length > 0).ToList();
                        var serverList = serverNames.Select(x => new RMS_Server { Name = x }).ToList();

                        // When the flag is false, servers carry only a Name, and their Status
                        // stays Unknown.
                        if (flagRISAservers)
                        {
                            // Since the exe runs on the server, we should get server info
                            // When the client gets this list, server is either DALDEVAN or not, based on Vendor
                            // Can be slow, uses threaded async tasks
                            foreach (RMS_Server server in serverList)
                            {
                                // Servers are queried one at a time, each awaited before the next.
                                // The results are stored on each RMS_Server object.
                                var serverDetailSts = await Task.Run(() => server.GetServerDetailsAsync());
                            }
                        }
                        // Servers are added only after their details are filled in. Failure codes
                        // add no servers.
                        serverInfo.ServerList.AddRange(serverList);
                    }
                    break;

                case eLmStatusServer.LM_NOBROADCASTRESPONSE:
                    serverInfo.Status = eGetServerStatus.NoResponseToBroadcast;
                    break;

                case eLmStatusServer.LM_COMM_ERROR:
                    serverInfo.Status = eGetServerStatus.ErrorRetrievingComputerNames;
                    break;

                case eLmStatusServer.LM_NO_RESOURCE:
                    serverInfo.Status = eGetServerStatus.NoResources;
                    break;
            }

            return serverInfo;
        }

        /// <summary>
        /// Sets the contact server, then reads features by index until a non-zero code comes back.
        /// It always calls CleanupRMS at the end, even when contacting the server failed.
        /// </summary>
        public static async Task<RMSServerFeatures> GetFeaturesAsync(string serverName)
        {
            if (!IsInitialized)
                InitRMS();

            RMSServerFeatures allFeatures = new RMSServerFeatures();
            var sbServerName = new StringBuilder(serverName);

            await Task.Run(() =>
            {
                uint errorCodeLm = RMS_Wrapper.RMS_Wrapper.VLSsetContactServer(sbServerName);
                eLmStatusServer lmStatusServer = (eLmStatusServer)errorCodeLm;
                // A code without a case leaves SetServerStatus at Unknown, which also stops the
                // feature read below.
                switch (lmStatusServer)
                {
                    case eLmStatusServer.LM_NO_ERROR:
                        allFeatures.SetServerStatus = eSetServerStatus.Success;
                        break;

                    // Passed a NULL server name
                    case eLmStatusServer.LM_BAD_CHECKSUM:
                        allFeatures.SetServerStatus = eSetServerStatus.CallingError;
                        break;

                    // If the program is using lmnowrcli.dll - that is the User Resource Monitor's connection client DLL.
                    // This is like a No-Net version of the VLS.
                    // Because you have the lmnowrcli.dll loaded you can't specify a remote server
                    case eLmStatusServer.LM_NOSERVSUPP:
                        allFeatures.SetServerStatus = eSetServerStatus.NotSupportedInNetOnlyMode;
                        break;

                    case eLmStatusServer.LM_NOSERVICE:
                        allFeatures.SetServerStatus = eSetServerStatus.NotSupportedInNoNetMode;
                        break;

                    case eLmStatusServer.LM_NO_RESOURCE:
                        allFeatures.SetServerStatus = eSetServerStatus.NoResources;
                        break;

                    case eLmStatusServer.LM_NO_SERV_CLIENT_ID:
                        allFeatures.SetServerStatus = eSetServerStatus.ResourceLockFailure;
                        break;
                }

                // This leaves only the lambda, so CleanupRMS still runs.
                if (allFeatures.SetServerStatus != eSetServerStatus.Success)
                    return;

                var featureInd = 0;
                // Starts with the contact code and continues only while the last returned code is
                // 0. The first non-zero code, whether end of list or an error, ends the loop after
                // the switch records it.
                while (errorCodeLm == 0)
                {
                    var rmsInfo = new VLSfeatureInfo();
                    // A fresh struct is created on each pass, so its size field must be set before
                    // every call.
                    rmsInfo.structSz = 3500;

                    // Post-increment asks for index 0, 1, 2 and so on, one feature per call.
                    errorCodeLm = RMS_Wrapper.RMS_Wrapper.VLSgetFeatureInfo(null, null, featureInd++, null, ref rmsInfo);
                    eLmStatusGetFeat featureStatus = (eLmStatusGetFeat)errorCodeLm;
                    switch (featureStatus)
                    {
                        case eLmStatusGetFeat.LM_NO_ERROR:
                            var rmsFeature = new RMSFeature(rmsInfo.feature_name, rmsInfo.version);
                            rmsFeature.MayCommute = rmsInfo.isCommuter == 1;
                            rmsFeature.TotalLicenses = rmsInfo.num_licenses;
                            // In-use is the sum of the two free-pool counts.
                            rmsFeature.TotalLicensesInUse = rmsInfo.lic_from_free_pool + rmsInfo.qlic_from_free_pool;
                            // Non-commuter features keep both commuter counts at 0.
                            if (rmsFeature.MayCommute)
                            {
                                rmsFeature.CommuterLicensesInUse = rmsInfo.commuted_keys;
                                rmsFeature.CommuterLicensesLeft = rmsInfo.commuter_keys_left;
                            }

                            allFeatures.FeatureList.Add(rmsFeature);

                            break;

                        case eLmStatusGetFeat.LM_END_OF_LIST:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.Success;
                            break;

                        case eLmStatusGetFeat.LM_BAD_CHECKSUM:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.CallingError;
                            break;

                        case eLmStatusGetFeat.LM_BADCONFIG:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.AppUnNamed;
                            break;

                        case eLmStatusGetFeat.LM_NOSERVER:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoServerRunning;
                            break;

                        case eLmStatusGetFeat.LM_SERVBADDATA:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoServerResponse;
                            break;

                        case eLmStatusGetFeat.LM_BADHOST:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.HostUnknown;
                            break;

                        case eLmStatusGetFeat.LM_NOREAD:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoServerFile;
                            break;

                        case eLmStatusGetFeat.LM_BADNOSERVCALL:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.BadServerMessage;
                            break;

                        case eLmStatusGetFeat.LM_NOCONNECTION:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoNetwork;
                            break;

                        case eLmStatusGetFeat.LM_NO_RESOURCE:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoResources;
                            break;

                        case eLmStatusGetFeat.LM_NOFEATURE:
                            allFeatures.GetFeaturesStatus = eGetFeaturesStatus.NoSuchFeature;
                            break;
                    }
                }
            });

            // Resets IsInitialized to false, so a later call runs InitRMS again.
            CleanupRMS();

            return allFeatures;
        }
    }
}
