/*
 * Runs all Sentinel key and RMS server work on one background task. Callers enqueue
 * SentinelRequest objects through AddRequest, and monitorQ takes them one at a time and dispatches
 * on the request type to a handler. Each handler calls the native PKEY_Wrapper or RMS_WrapperLib
 * routines and publishes its result on the UI thread through the event aggregator. Handler
 * failures are wrapped in SentinelException and caught by the loop, which logs them and keeps
 * running. RequestStop ends the loop once the queue has drained.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using static ClientProgramKeyLib.PKEY_Wrapper;
using AggregateException = System.AggregateException;

namespace LicensingDashboard.Models.Sentinel
{
    public class SentinelQueue
    {
        private readonly IEventAggregator _evtAgg;
        /// <summary>
        /// This is a FIFO over a ConcurrentQueue. Take blocks the worker until an item arrives, or
        /// until adding is completed and the queue is empty.
        /// </summary>
        private readonly BlockingCollection<SentinelRequest> _requestQ;
        private bool _stopRequested;
        /// <summary>
        /// Set by the worker around each request so that AddRequest can count the one in progress.
        /// </summary>
        private bool _doingWork;

        /// <summary>
        /// Raised on the enqueuing thread from AddRequest and on the worker thread after each
        /// request, so handlers may run off the UI thread.
        /// </summary>
        public event Action<int> SentinelBusyCount;

        public SentinelQueue(IEventAggregator evtAgg)
        {
            _evtAgg = evtAgg;
            _requestQ = new BlockingCollection<SentinelRequest>(new ConcurrentQueue<SentinelRequest>());
            // The worker starts at once and runs until RequestStop; the constructor does not wait
            // for it.
            Task.Run(() => monitorQ());
        }

        public void AddRequest(SentinelRequest rqst, string from = null)
        {
            // Counts the queued items plus the new one, plus one more if a request is being
            // handled. With 2 queued and one in progress, the event gets 4. The event fires before
            // Add, so the number already includes this request.
            var count = _requestQ.Count + 1;
            if (_doingWork)
                count++;
            SentinelBusyCount?.Invoke(count);

            _requestQ.Add(rqst); //request object could be null
        }

        /// <summary>
        /// The worker still finishes what is queued, after which Take throws
        /// InvalidOperationException and the loop exits. Any later Add on the completed collection
        /// throws.
        /// </summary>
        public void RequestStop() => _requestQ.CompleteAdding();

        private void monitorQ()
        {
            while (!_stopRequested)
            {
                try
                {
                    // Cleared before blocking so that a waiting worker is not counted as busy.
                    _doingWork = false;
                    var rqst = _requestQ.Take(); //will throw exception if RequestStop called
                    _doingWork = true;

                    // A null request throws NullReferenceException here, which lands in the
                    // generic catch and is logged.
                    switch (rqst.RqstType)
                    {
                        case eSentinelRqst.AllRMSServers:
                            getAllRMSServers();
                            break;
                        case eSentinelRqst.RMSServerFeatures:
                            getRMSServerFeatures(rqst.RMSServer);
                            break;
                        case eSentinelRqst.USBgetKeys:
                            getUSBKeys(rqst);
                            break;
                        case eSentinelRqst.USBGetLockingCodes:
                            getLockingCodes();
                            break;
                        case eSentinelRqst.USBrusUnInstall:
                            getKeyUnInstall(rqst);
                            break;
                        case eSentinelRqst.USBrusPassword:
                            getKeyPassword(rqst);
                            break;
                        case eSentinelRqst.USBrusReturnCode:
                            getKeyReturnCode(rqst);
                            break;
                        case eSentinelRqst.USBsetKey:
                            setKey(rqst);
                            break;
                        default:
                            // Caught by the generic catch, so an unexpected type is logged and the
                            // loop continues.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (InvalidOperationException) //thrown by _requestQ.Take
                {
                    // Ends the loop; no further requests are processed.
                    _stopRequested = true;
                }
                catch (SentinelException ex)
                {
                    App.Trace.Excp(ex, ex.Message + " excp");
                    // Handlers that block on .Result receive an AggregateException and wrap it.
                    // Only in that case is the user shown an installation error, which names the
                    // missing DLL if one is among the inner exceptions.
                    var aggEx = ex.InnerException as AggregateException;
                    if (aggEx != null)
                    {
                        var dllEx = aggEx.InnerExceptions.FirstOrDefault(x => x is DllNotFoundException);
                        App.Display.Err(dllEx == null
                          ? "Dashboard installation error, please see Log for details"
                          : "Dashboard installation error: " + dllEx.Message);
                    }
                }
                catch (Exception e)
                {
                    App.Trace.Excp(e, loc() + " excp");
                }
                // Reports only what is left in the queue, since the finished request no longer
                // counts; 0 means idle.
                SentinelBusyCount?.Invoke(_requestQ.Count);
            }
        }

        private void getAllRMSServers()
        {
            logDataBegin(loc());
            try
            {
                // Failures here arrive as AggregateException, which the loop inspects for
                // DllNotFoundException.
                var rmsSrvrs = RMS_WrapperLib.RMS_DALDEVAN.GetServerInfoAsync(true).Result; //synchronous higher level call to async methods
                logData(rmsSrvrs.ToString());
                _evtAgg.BeginPublishOnUIThread(rmsSrvrs);
            }
            catch (Exception e)
            {
                // An empty RMSServers is published before rethrowing so that subscribers still
                // receive a result for this request.
                _evtAgg.BeginPublishOnUIThread(new RMS_WrapperLib.RMSServers());
                throw new SentinelException(loc(), e);
            }
        }

        private void getRMSServerFeatures(ServerRMS rmsServer)
        {
            logDataBegin(loc() + " for RMS server " + rmsServer.ServerName);
            try
            {
                var rmsFeatures = RMS_WrapperLib.RMS_DALDEVAN.GetFeaturesAsync(rmsServer.ServerName).Result; //synchronous higher level call to async methods
                logData(rmsFeatures.ToString());
                // The features are stored on the ServerRMS object from the request, and that same
                // object is published.
                rmsServer.SetFeatures(rmsFeatures);
                _evtAgg.BeginPublishOnUIThread(rmsServer);
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }


        private void getLockingCodes()
        {
            logDataBegin(loc());
            // The native call fills both values: a numeric locking value, and a serial string
            // written into a 33-character buffer.
            uint lockingData = 0;
            StringBuilder lockingSerNo = new StringBuilder(33);

            try
            {
                var rv = PKEY_Wrapper.PKEY_LockingDataEx(ref lockingData, lockingSerNo, 0);
                // A return of 1 is treated as success here, as in the other PKEY_getKeyId and
                // PKEY_getKey checks.
                if (rv == 1)
                {
                    _evtAgg.BeginPublishOnUIThread(new Models.Sentinel.USB.LockingCodes(lockingData, lockingSerNo.ToString()));
                    return;
                }
                logDataErr(string.Format("PKEY_LockingDataEx unable to obtain locking codes, returns {0}", rv));
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
            // Reached only after a non-success return; exceptions leave through the catch instead.
            App.Display.Err("Unable to obtain lock data");
        }

        private void getUSBKeys(SentinelRequest rqst)
        {
            logDataBegin(loc());
            try
            {
                var keys = getAllUSBKeys();
                bool success = true;
                // Products are read key by key, and the loop stops at the first failing key. With
                // no keys, success stays true and an empty list is published.
                foreach (var key in keys)
                {
                    success = getUSBproducts(key);
                    if (!success)
                        break;
                }
                if (success)
                {
                    _evtAgg.BeginPublishOnUIThread(new SentinelResponse(rqst, keys));
                    return;
                }
                // On failure nothing is published, so subscribers receive no response to this
                // request.
                App.Display.Err("Unable to get USB product info");
                App.Trace.Err(loc() + " Unable to get USB product info");
            }
            catch (SentinelException)
            {
                // Already wrapped by getAllUSBKeys or getUSBproducts, so it is rethrown unchanged
                // rather than wrapped twice.
                throw;
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private USBKeyList getAllUSBKeys()
        {
            logDataBegin(loc());
            try
            {
                var keys = new USBKeyList();
                // Calls PKEY_getKeyId repeatedly and adds one key per success. The loop ends only
                // when a call returns something other than 1, which is logged as the end of the
                // list.
                while (true)
                {
                    var keyID = (uint)0;
                    var rv = PKEY_Wrapper.PKEY_getKeyId(ref keyID);
                    if (rv != 1)
                    {
                        logDataErr(string.Format("PKEY_getKeyId found no (more) keys, returning {0}", rv));
                        break;
                    }
                    logData(string.Format("found KeyID {0}", keyID));
                    keys.Add(new USBKey(keyID));
                }
                return keys;
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private bool getUSBproducts(USBKey usbKey)
        {
            logDataBegin(string.Format("{0} for key {1}", loc(), usbKey.KeyID));

            try
            {
                // Each array has sixteen slots, one per application index, which the native call
                // fills with versions and protection status.
                var prodVersions = new int[16];
                var protStatus = new int[16];
                var nProducts = 0;
                var extendedDataFlag = false;
                uint hwAssignedLockCode = 0;
                var rv = PKEY_Wrapper.PKEY_getKey(usbKey.KeyID, prodVersions, protStatus, ref nProducts, ref extendedDataFlag,
                    ref hwAssignedLockCode);
                if (rv != 1)
                {
                    logDataErr(string.Format("PKEY_getKey for KeyID {0} failed, returning {1};  (Success == {2})", usbKey.KeyID, rv, 1));
                    return false;
                }

                // The product count returned by the call is stored as the key's PROT_TYPE.
                usbKey.KeyType = (PROT_TYPE)nProducts;
                usbKey.ExtendedDataFlag = extendedDataFlag;


                logData(string.Format("Products found on Key {0}:", usbKey.KeyID));
                // Slot n maps to eApplicationIndex n. Slots without an entry in AppDictByNdx are
                // skipped, so only listed applications become USBProduct entries.
                for (var ndx = 0; ndx < protStatus.Length; ndx++)
                {
                    var appNdx = (eApplicationIndex)ndx;
                    if (!DALDEVAN_Applications.AppDictByNdx.TryGetValue(appNdx, out DALDEVAN_App ap))
                        continue;
                    var prod = new USBProduct(appNdx, ap.Name)
                    {
                        ProductVersion10 = prodVersions[ndx],
                        ProtectStatus = (PROT_STS)protStatus[ndx]
                    };
                    usbKey.USBProducts.Add(prod);
                    logData(" " + prod.ToString());
                }
                return true;
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private void getKeyUnInstall(SentinelRequest rqst)
        {
            logDataBegin(string.Format("{0} for key {1}", loc(), rqst.KeyID));
            try
            {
                // Dashes are stripped before the native call, so "ABCD-EFGH" is passed as
                // "ABCDEFGH". A null RUSstr throws here and is wrapped.
                var sb = new StringBuilder(rqst.RUSstr.Replace("-", string.Empty));
                var applVersion = 0;
                var rv = (PKSTS)PKEY_Wrapper.PKEY_rusUninstall(sb, rqst.KeyID, (int)rqst.Product.ApplicationIndex, ref applVersion,
                   (int)rqst.KeyType);
                logData(string.Format("PKEY_rusUninstall returns {0} for key {1} product.ApplIndex={2} ApplVersion={3} KeyType={4}", rv, rqst.KeyID, (int)rqst.Product.ApplicationIndex, applVersion, (int)rqst.KeyType));
                // The response carries both the status code and the version filled in by the
                // native call.
                var resp = new SentinelResponse(rqst, rv) { ApplVersion = applVersion };
                _evtAgg.BeginPublishOnUIThread(resp);
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private void getKeyPassword(SentinelRequest rqst)
        {
            logDataBegin(string.Format("{0} for key {1}", loc(), rqst.KeyID));
            try
            {
                // Prepared the same way as in getKeyUnInstall: dashes are removed, and the version
                // comes back through applVersion.
                var sb = new StringBuilder(rqst.RUSstr.Replace("-", string.Empty));
                var applVersion = 0;
                var rv = (PKSTS)PKEY_Wrapper.PKEY_rusPassword(sb, rqst.KeyID, (int)rqst.Product.ApplicationIndex, ref applVersion,
                   (int)rqst.KeyType);
                logData(string.Format("PKEY_rusPassword returns {0} for key {1} product.ApplIndex={2} ApplVersion={3} KeyType={4}", rv, rqst.KeyID, (int)rqst.Product.ApplicationIndex, applVersion, (int)rqst.KeyType));
                var resp = new SentinelResponse(rqst, rv) { ApplVersion = applVersion };
                _evtAgg.BeginPublishOnUIThread(resp);

            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private void getKeyReturnCode(SentinelRequest rqst)
        {
            logDataBegin(string.Format("{0} for key {1}", loc(), rqst.KeyID));
            try
            {
                // The native call writes the return code into this 32-character buffer. Requests
                // built by SentinelRequest.GetReturnCode leave KeyType at its default, and that
                // value is what gets passed.
                var retCode = new StringBuilder(32);
                var rv = (PKSTS)PKEY_Wrapper.PKEY_rusReturnCode(retCode, rqst.KeyID,
                   (int)rqst.Product.ApplicationIndex, rqst.Product.ProductVersion10, (int)rqst.KeyType);
                logData(string.Format("PKEY_rusReturnCode returns {0} for key {1} product.ApplIndex={2} ProductVersion10={3} KeyType={4}", rv, rqst.KeyID, (int)rqst.Product.ApplicationIndex, rqst.Product.ProductVersion10, (int)rqst.KeyType));
                var resp = new SentinelResponse(rqst, rv) { ReturnCode = retCode.ToString() };
                _evtAgg.BeginPublishOnUIThread(resp);
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }

        private void setKey(SentinelRequest rqst)
        {
            logDataBegin(string.Format("{0} for key {1}", loc(), rqst.KeyID));
            try
            {
                // The SentinelRequest constructor sets idUnknown, so only requests built with
                // SentinelRequest.SetKey pass this check. The ArgumentException is wrapped like
                // any other failure.
                if (rqst.ApplicationIndex == eApplicationIndex.idUnknown)
                    throw new ArgumentException("ApplicationIndex wasn't specified");
                var rv = (PKSTS)PKEY_Wrapper.PKEY_setKey(rqst.KeyID, (int)rqst.ApplicationIndex,
                   rqst.ApplVersion, (int)rqst.KeyType);
                logData(string.Format("PKEY_setKey returns {0} for key {1} product.ApplIndex={2} ApplVersion={3} KeyType={4}", rv, rqst.KeyID, (int)rqst.Product.ApplicationIndex, rqst.ApplVersion, (int)rqst.KeyType));
                var resp = new SentinelResponse(rqst, rv);
                _evtAgg.BeginPublishOnUIThread(resp);
            }
            catch (Exception e)
            {
                throw new SentinelException(loc(), e);
            }
        }


        private void logDataBegin(string loc) => App.Trace.Info("begin " + loc);
        private void logData(string data) => App.Trace.TimelessInfo(data);
        private void logDataErr(string data) => App.Trace.TimelessErr(data);
        /// <summary>
        /// CallerMemberName supplies the calling method, giving for example
        /// "SentinelQueue.getUSBKeys".
        /// </summary>
        private string loc([CallerMemberName] string memberName = "") => GetType().Name + "." + memberName;

    } //end class SentinelQueue

} //end namespace LicensingDashboard.Models.Sentinel
