/*
 * Sends licensing requests from the dashboard, one at a time, to a local licensing service over a
 * WCF named-pipe channel. Callers enqueue requests with AddRequest. The background monitorQ loop
 * takes each one from a blocking queue and hands it, by request type, to a handler. The handler
 * makes the service call under a timeout and packs the outcome into a LicenseServiceResponse.
 * Successful responses are published to UI-thread subscribers, and failures are traced and shown
 * as errors. RequestStop ends the worker once the queue drains.
 */
namespace LicensingDashboard.Models.LicenseService {
   using System;
   using System.Collections.Concurrent;
   using System.Runtime.CompilerServices;
   using System.Linq;
   using System.ServiceModel;
   using System.Threading.Tasks;
   using Caliburn.Micro;
   using ZalriVan;
   using WCF_ServiceLib.LicensingDashboard;
   using Sentinel.RMS;
   using LicensingDashboard.Models.Log;


   public class LicenseServiceRemote : ILicenseService {
      readonly IRISALicenseDashboard _licService;
      readonly IEventAggregator _evtAgg;
      /// <summary>
      /// Thread-safe FIFO shared between callers of AddRequest and the single monitorQ worker; Take
      /// blocks the worker while it is empty.
      /// </summary>
      readonly BlockingCollection<LicenseServiceRequest> _requestQ;
      bool _stopRequested;
      /// <summary>
      /// True while monitorQ is handling a request it has taken; AddRequest reads it to count that
      /// request as busy.
      /// </summary>
      bool _doingWork;

      public event Action<int> LicensingBusyCount;



      /// <summary>
      /// Creates the service proxy and starts monitorQ on a thread-pool task that runs until
      /// RequestStop, so requests can be queued at once.
      /// </summary>
      public LicenseServiceRemote(IEventAggregator evtAgg) {
         _evtAgg = evtAgg;
         EndpointAddress addr = new EndpointAddress("net.pipe://localhost/DALDEVANLicenseDashboard");
         _licService = ChannelFactory<IRISALicenseDashboard>.CreateChannel(new NetNamedPipeBinding(), addr);
         _requestQ = new BlockingCollection<LicenseServiceRequest>(new ConcurrentQueue<LicenseServiceRequest>());
         Task t = Task.Run(() => monitorQ());
      } // LicenseServiceRemote


      public void AddRequest(LicenseServiceRequest rqst, string from = null) {
         string fromStr = from == null ? string.Empty : "from " + from;
         App.Trace.Info(loc() + " " + rqst.RMSserverNamesList + " " + fromStr);
         // Counts the request about to be added plus any in progress; two queued and one being
         // handled gives 2 + 1 + 1 = 4. The count is raised before the request is queued.
         int busyCnt = _requestQ.Count + 1;
         if (_doingWork)
            busyCnt++;
         LicensingBusyCount?.Invoke(busyCnt);
         // Throws InvalidOperationException once RequestStop has marked the queue complete.
         _requestQ.Add(rqst);
      } // AddRequest


      /// <summary>
      /// Marks the queue complete; monitorQ still finishes queued requests, then Take throws
      /// InvalidOperationException and the loop stops.
      /// </summary>
      public void RequestStop() {
         // address a crash at exit
         _requestQ.CompleteAdding();
      } // RequestStop


      // ==============================   P R I V A T E   ==============================


      /// <summary>background task that monitors the queue and processes licensing requests</summary>
      void monitorQ() {
         // Runs until an InvalidOperationException sets _stopRequested, normally from Take after
         // RequestStop with an empty queue.
         while (!_stopRequested) {
            try {
               _doingWork = false;
               var rqst = _requestQ.Take();
               _doingWork = true;
               LicenseServiceResponse resp = null;
               switch (rqst.RqstType) {
               case eLicenseRqst.GetLicenseTypeInUse:
                  resp = getLicenseTypeInUse(rqst);
                  break;
               case eLicenseRqst.UpdateLicenseType:
                  resp = updateLicenseType(rqst);
                  break;
               case eLicenseRqst.UpdateLicenseTypeList:
                  resp = updateLicenseTypeList(rqst);
                  break;
               case eLicenseRqst.UpdateRMSserverList:
                  resp = updateRMSserverList(rqst);
                  break;
               }
               // Only OK responses reach subscribers, posted to the UI thread through the event
               // aggregator; Timeout, UpdateFailed and exceptions are traced and reported here.
               if (resp.IsOK)
                  _evtAgg.BeginPublishOnUIThread(resp);
               else {
                  string rqstTypeStr = rqst.RqstType.ToString();
                  bool serviceNotRunning = false;
                  string errStr;
                  if (resp.HasExcp) {
                     // Task.Wait wraps call failures in an AggregateException, so it is flattened
                     // to look for an EndpointNotFoundException, which selects the
                     // service-not-running message.
                     if (resp.Excp is AggregateException aggExcp) {
                        foreach (var excp in aggExcp.Flatten().InnerExceptions) {
                           if (excp is EndpointNotFoundException)
                              serviceNotRunning = true;
                           App.Trace.Excp(excp, loc() + " excp");
                        }
                     }
                     else
                        App.Trace.Excp(resp.Excp, loc() + " " + rqstTypeStr + " failed");
                  }
                  else
                     App.Trace.Err(loc() + " " + rqst.RqstType.ToString() + " failed, " + resp.Response.ToString());
                  // Timeouts, update failures and any other exceptions all get the generic
                  // connection message.
                  errStr = serviceNotRunning ? "DALDEVAN Licensing Service isn't running on this computer" : "Unable to connect to DALDEVAN Licensing Service";
                  App.Display.Err(errStr);
               }
            } catch (InvalidOperationException) {
               // Any InvalidOperationException reaching here ends the loop, not only one from
               // Take.
               _stopRequested = true;  // time to exit app
            } catch (AggregateException aggExcp) {
               foreach (var excp in aggExcp.Flatten().InnerExceptions) {
                  App.Trace.Excp(excp, loc() + " excp");
               }
            } catch (Exception e) {
               App.Trace.Excp(e, loc() + " excp");
            }
            // Reports only what remains queued; the request just handled is no longer counted.
            LicensingBusyCount?.Invoke(_requestQ.Count);
         }
      } // monitorQ


      LicenseServiceResponse getLicenseTypeInUse(LicenseServiceRequest rqst) {
         var resp = new LicenseServiceResponse(rqst, loc());
         try {
            // The call runs on its own task so Wait can give up after App.LicServiceTimeout; on
            // timeout the call is not cancelled and may still finish unobserved.
            Task<RegistryStore.eLicenseTypeReg> t = Task.Run(() => _licService.GetLicenseTypeInUse(rqst.ProductName)); 
            if (t.Wait(App.LicServiceTimeout)) {
               resp.Response = eLicenseResp.OK;
               resp.LicenseType = t.Result;
            }
            else
               resp.Response = eLicenseResp.Timeout;
         }
         catch (CommunicationException cExcp) {
            resp.Response = eLicenseResp.ServiceExcp;
            resp.Excp = cExcp;
         } catch (Exception e) {
            // Wait delivers faults from the call wrapped in AggregateException, and they are kept
            // in Excp for monitorQ to unwrap.
            resp.Response = eLicenseResp.Excp;
            resp.Excp = e;
         }
         return resp;
      } // getLicenseTypeInUse


      LicenseServiceResponse updateLicenseType(LicenseServiceRequest rqst) {
         var resp = new LicenseServiceResponse(rqst, loc());
         try {
            Task<bool> t = Task.Run(() => _licService.UpdateLicenseType(rqst.ProductName, rqst.LicType));
            if (t.Wait(App.LicServiceTimeout)) {
               // A false result from the service becomes UpdateFailed, which monitorQ reports as
               // an error.
               resp.Response = t.Result ? eLicenseResp.OK : eLicenseResp.UpdateFailed;
               resp.BoolResp = t.Result;
            }
            else
               resp.Response = eLicenseResp.Timeout;
         }
         catch (CommunicationException cExcp) {
            resp.Response = eLicenseResp.ServiceExcp;
            resp.Excp = cExcp;
         } catch (Exception e) {
            resp.Response = eLicenseResp.Excp;
            resp.Excp = e;
         }
         return resp;
      } // updateLicenseType


      LicenseServiceResponse updateLicenseTypeList(LicenseServiceRequest rqst) {
         // The service takes exactly three license types, so the list is padded with None or cut
         // to its first three; [Key, Network] sends Key, Network, None.
         RegistryStore.eLicenseTypeReg[] sendLT = new RegistryStore.eLicenseTypeReg[3] { RegistryStore.eLicenseTypeReg.None, RegistryStore.eLicenseTypeReg.None, RegistryStore.eLicenseTypeReg.None };
         for (int i = 0; i < Math.Min(rqst.LicTypeList.Count, 3); i++)
            sendLT[i] = rqst.LicTypeList[i];
         var resp = new LicenseServiceResponse(rqst, loc());
         try {
            Task<bool> t = Task.Run(() => _licService.UpdateLicenseTypeList(rqst.ProductName, sendLT[0], sendLT[1], sendLT[2]));
            if (t.Wait(App.LicServiceTimeout)) {
               resp.Response = t.Result ? eLicenseResp.OK : eLicenseResp.UpdateFailed;
               resp.BoolResp = t.Result;
            }
            else
               resp.Response = eLicenseResp.Timeout;
         }
         catch (CommunicationException cExcp) {
            resp.Response = eLicenseResp.ServiceExcp;
            resp.Excp = cExcp;
         } catch (Exception e) {
            resp.Response = eLicenseResp.Excp;
            resp.Excp = e;
         }
         return resp;
      } // updateLicenseTypeList


      LicenseServiceResponse updateRMSserverList(LicenseServiceRequest rqst) {
         var resp = new LicenseServiceResponse(rqst, loc());
         try {
            // Sends the server names string, not RMSserverList.
            Task<bool> t = Task.Run(() => _licService.UpdateRMSServerList(rqst.RMSserverNamesList));
            if (t.Wait(App.LicServiceTimeout)) {
               resp.Response = t.Result ? eLicenseResp.OK : eLicenseResp.UpdateFailed;
               resp.BoolResp = t.Result;
            }
            else
               resp.Response = eLicenseResp.Timeout;
         }
         catch (CommunicationException cExcp) {
            resp.Response = eLicenseResp.ServiceExcp;
            resp.Excp = cExcp;
         } catch (Exception e) {
            resp.Response = eLicenseResp.Excp;
            resp.Excp = e;
         }
         return resp;
      } // updateRMSserverList


      /// <summary>
      /// The compiler fills in the calling member and its source line, giving trace prefixes of
      /// type name, member name and line.
      /// </summary>
      string loc([CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0) {
         return $"{GetType().Name}.{memberName}, line {sourceLineNumber}";
      }



   } // LicenseServiceRemote
} // namespace
