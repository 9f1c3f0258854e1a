/*
 * Looks up available updates on a background task. Requests queued through AddRequest are taken
 * one at a time. getUpdateInfo downloads the product's updates.ini from the configured site and
 * reads the Version and UpdateURL entries from its [Standalone] section onward. The resulting
 * response, success or failure, is published on the UI thread. RequestStop lets the queue drain
 * and then ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace LicensingDashboard.Models.UpdateService
{
    public class UpdateServiceQueue
    {
        private readonly IEventAggregator _evtAgg;
        private readonly BlockingCollection<UpdateServiceRequest> _requestQ;
        private bool _stopRequested;
        private bool _doingWork;

        public UpdateServiceQueue(IEventAggregator evtAgg)
        {
            _evtAgg = evtAgg;
            _requestQ = new BlockingCollection<UpdateServiceRequest>(new ConcurrentQueue<UpdateServiceRequest>());
            Task.Run(() => monitorQ());
        }

        public void AddRequest(UpdateServiceRequest rqst, string from = null)
        {
            var count = _requestQ.Count + 1;
            if (_doingWork)
                count++;

            _requestQ.Add(rqst); //request object could be null
        }

        public void RequestStop() => _requestQ.CompleteAdding();

        private void monitorQ()
        {
            // A null request throws inside getUpdateInfo and is only logged; nothing is published
            // for it.
            while (!_stopRequested)
                try
                {
                    _doingWork = false;
                    var rqst = _requestQ.Take(); //will throw exception if RequestStop called
                    _doingWork = true;
                    var resp = getUpdateInfo(rqst);
                    // Published even on failure, with Excp set or IsSuccess false, so subscribers
                    // get an answer for every non-null request.
                    _evtAgg.BeginPublishOnUIThread(resp);
                }
                catch (InvalidOperationException) //thrown by _requestQ.Take
                {
                    _stopRequested = true;
                }
                catch (Exception e)
                {
                    App.Trace.Excp(e, loc() + " excp");
                }
        }

        private UpdateServiceResponse getUpdateInfo(UpdateServiceRequest rqst)
        {
            var response = new UpdateServiceResponse(rqst);

            string productCode = rqst.RequestorProduct.Abbrev2;
            // Products flagged Is_DALDEVAN_FL_ES use the FL file instead of their own Abbrev2.
            if (rqst.RequestorProduct.Is_DALDEVAN_FL_ES)
                productCode = "FL";

            if (string.IsNullOrEmpty(productCode))
            {
                response.Excp = new InvalidEnumArgumentException("Missing product code in UpdateServiceRequest");
                return response;
            }

            using (var webClient = new WebClient())
            {
                // The code is joined directly onto the setting, followed by "updates.ini", so code
                // FL reads FLupdates.ini under the configured site.
                var updatesSite = Properties.Settings.Default.UpdatesSite + productCode + "updates.ini";
                try
                {
                    // The whole file is downloaded into memory first. Download, read and parse
                    // errors all end up in response.Excp.
                    using (var memstrm = new MemoryStream(webClient.DownloadData(updatesSite)))
                    using (var strmrdr = new StreamReader(memstrm))
                    {
                        bool foundSection = false;
                        while (!strmrdr.EndOfStream)
                        {
                            var fileLine = strmrdr.ReadLine();
                            if (foundSection)
                            {
                                if (fileLine.Contains("Version"))
                                {
                                    // Keeps the text between the first '=' and any second one, so
                                    // "Version=5.2" gives "5.2". A matching line without '='
                                    // throws and is reported through Excp.
                                    response.UpdateVersionStr = fileLine.Split('=')[1];
                                    if (!string.IsNullOrEmpty(response.UpdateUrl))
                                        break; //we now have both needed values
                                }
                                else if (fileLine.Contains("UpdateURL"))
                                {
                                    response.UpdateUrl = fileLine.Split('=')[1];
                                    if (!string.IsNullOrEmpty(response.UpdateVersionStr))
                                        break; //we now have both needed values
                                }
                                // ReSharper disable once RedundantJumpStatement
                                else
                                    continue; //ignore some lines like UpdateType
                            }
                            else //haven't found the section we're looking for yet
                            {
                                // Lines before the [Standalone] header are skipped; once it is
                                // found, the flag stays set for the rest of the file.
                                if (fileLine.Contains("[Standalone]"))
                                    foundSection = true;
                            }
                        }
                        // Runs after reading stops, either because both values were found or at
                        // end of file. A missing value leaves IsSuccess false without any
                        // exception.
                        response.SetStatus();
                    }
                }
                catch (Exception e)
                {
                    response.Excp = e;
                }
                return response;
            } //end using new Webclient()
        }

        /// <summary>
        /// Includes the caller's source position as well as its member name, unlike
        /// SentinelQueue.loc.
        /// </summary>
        private string loc([CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
            => string.Format("{0}.{1}, line {2}", GetType().Name, memberName, sourceLineNumber);

    } //end class UpdateServiceQueue
} //end namespace LicensingDashboard.Models.UpdateService
