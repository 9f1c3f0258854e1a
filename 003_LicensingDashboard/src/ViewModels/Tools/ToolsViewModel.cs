/*
 * Backs the Tools screen with three commands: writing a snapshot file, opening the log folder in
 * Explorer, and installing a licence file. The snapshot command asks for a target file name, sets
 * a counter to four, and sends four requests. One goes to App.Sentinel for locking codes, and
 * three are published for installed products, RMS data and SLS data. Each of the four reply
 * handlers stores its data and decrements the counter, and the handler that brings it to zero
 * writes the file. The counter is shared state, so the file is written only after all four replies
 * arrive, in any order.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using RMS_WrapperLib.Helpers;
using LicensingDashboard.Models.Log;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;
using Microsoft.Win32;

namespace LicensingDashboard.ViewModels.Tools
{
    [Export(typeof(IShell))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ToolsViewModel : ViewModelBase, IHandle<InstalledProductListResponse>, IHandle<LockingCodes>, IHandle<RMSdataResponse>, IHandle<SLSdataResponse>
    {
        readonly IWindowManager _wdwMgr;
        readonly IEventAggregator _evtAgg;
        /// <summary>
        /// Path chosen in the save dialog. snapShotToDALDEVAN_write reads it once all four replies
        /// have arrived.
        /// </summary>
        string _copyToDALDEVAN_fileName;
        int _copyToDALDEVAN_requestCount;
        InstalledProductListResponse _insResp;
        RMSdataResponse _rmsResponse;
        SLSdataResponse _slsResponse;
        string _lockSelector;
        string _lockCode;


        [ImportingConstructor]
        public ToolsViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg)
        {
            _wdwMgr = wdwMgr;
            _evtAgg = evtAgg;
            _evtAgg.Subscribe(this);
        }


        public void CopyToDALDEVAN()
        {
            clearStatusBar(loc("CopyToDALDEVAN"), "btnSaveSnapshot");
            var sfd = new SaveFileDialog
            {
                Title = "Snaphot to DALDEVAN - Set FileName",
                Filter = "Txt Files (*.txt)|*.txt|All Files (*.*)|*.*",
                FileName = "SnapshotToDALDEVAN " + DateTime.Today.ToString("dd-MMM-yy") + ".txt",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
            };

            // ShowDialog returns a nullable bool, and both null and false mean the user cancelled,
            // so nothing is requested.
            var b = sfd.ShowDialog();
            if (b == null) return;
            if (b == false) return;

            _copyToDALDEVAN_fileName = sfd.FileName;

            // One count for each reply handler: installed products, RMS data, SLS data and locking
            // codes.
            _copyToDALDEVAN_requestCount = 4;    
            // This request goes through App.Sentinel instead of the event aggregator. Its reply is
            // the LockingCodes message counted by Handle(LockingCodes).
            App.Sentinel.AddRequest(SentinelRequest.GetLockingCodes(), null);
            _evtAgg.BeginPublishOnUIThread(new InstalledProductListRequest());
            _evtAgg.BeginPublishOnUIThread(new RMSdataRequest());
            _evtAgg.BeginPublishOnUIThread(new SLSdataRequest());
        }


        public void Handle(InstalledProductListResponse resp)
        {
            _insResp = resp;
            // These handlers also run on replies that no snapshot asked for. Once the counter has
            // reached zero, the next decrement goes below zero and no write happens until
            // CopyToDALDEVAN sets it again.
            if (--_copyToDALDEVAN_requestCount == 0) snapShotToDALDEVAN_write();
        }


        public void Handle(RMSdataResponse resp)
        {
            _rmsResponse = resp;
            if (--_copyToDALDEVAN_requestCount == 0) snapShotToDALDEVAN_write();
        }


        public void Handle(SLSdataResponse resp)
        {
            _slsResponse = resp;
            if (--_copyToDALDEVAN_requestCount == 0) snapShotToDALDEVAN_write();
        }


        public void Handle(LockingCodes lc)
        {
            // Formats the selector as lowercase hex with a "0x" prefix, so 255 becomes "0xff".
            var x = lc.LockSelector.ToString("x");
            _lockSelector = "0x" + x;
            _lockCode = lc.LockCode;
            if (--_copyToDALDEVAN_requestCount == 0) snapShotToDALDEVAN_write();
        }


        /// <summary>
        /// Runs from whichever reply handler arrives last. Failures are shown in the status bar
        /// instead of being thrown back into the event handler.
        /// </summary>
        void snapShotToDALDEVAN_write()
        {
            try
            {
                var writer = new SnapshotToDALDEVAN();
                writer.Write(_copyToDALDEVAN_fileName, _insResp, _rmsResponse, _slsResponse, _lockSelector, _lockCode);
                // Only the file name, without its folder, goes into the status message.
                var fn = Path.GetFileName(_copyToDALDEVAN_fileName);
                showStatusInfo("Please attach " + fn + " and email it to the address given to you by DALDEVAN Support");
            }
            catch (Exception ex)
            {
                showStatusError("Error writing file: " + ex.Message);
            }
        }


        public void ShowLogDir()
        {
            clearStatusBar(loc("ShowLogDir"), "btnShowLogs");
            Process.Start("explorer", App.LogFileDirInfo.FullName.Dq());
        }





        public void GetLicenseFile()
        {
            clearStatusBar(loc("GetLicenseFile"), "btnAddRFile");
            var ofd = new OpenFileDialog
            {
                Filter = "All Files (*.*)|*.*",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                Multiselect = false,
                Title = "Select a License File"
            };

            // Only an explicit false return from the dialog stops the command here.
            if (ofd.ShowDialog() == false) return;

            string inText;
            try
            {
                // The whole file is read as text, but only its first two characters are inspected.
                using (var sr = new StreamReader(ofd.FileName)) { inText = sr.ReadToEnd(); }
            }
            catch (Exception ex)
            {
                showStatusError("Error reading license file: " + ex.Message);
                return;
            }

            var firstChars = inText.ToCharArray();

            // Files shorter than two characters are rejected. Files starting "PK" get the ZIP
            // hint, other files not starting "*E" are rejected, and files starting "*E" are
            // installed.
            if (firstChars.Length < 2)
            {
                MessageBox.Show("Invalid License File", "License File Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (firstChars[0] != '*' || firstChars[1] != 'E')
            {
                if (firstChars[0] == 'P' && firstChars[1] == 'K')
                {
                    // This is a potentially uncommon error, but can happen if a certain browser (i.e. Firefox),
                    //  and corresponding options, cause the license file to get saved in compressed (zip) form.
                    var s = "Selected file appears to be a compressed ZIP file." + Environment.NewLine + "UnZip the file before trying to install it.";
                    MessageBox.Show(s, "License File Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else MessageBox.Show(
                    "The selected file does not appear to be a DALDEVAN License File.",
                    "License File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                try
                {
                    // the file starts out with *E, so copy it:
                    var t = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALDEVAN");
                    // The folder is created only when it is missing, so that File.Copy below has a
                    // target directory.
                    if (!Directory.Exists(t)) Directory.CreateDirectory(t);
                    // The copy always overwrites any existing lservrc in the shared DALDEVAN folder
                    // under CommonApplicationData. The success message is shown only when the copy
                    // does not throw.
                    File.Copy(ofd.FileName, Path.Combine(t, "lservrc"), true);
                }
                catch (Exception ex)
                {
                    showStatusError("Error copying file: " + ex.Message);
                    return;
                }
                showStatusInfo("License File successfully installed.");
            }
        }
    }
}
