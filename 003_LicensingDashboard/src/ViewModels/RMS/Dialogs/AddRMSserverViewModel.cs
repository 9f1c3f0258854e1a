/*
 * Collects one RMS server name for the caller, either typed in or picked through a nested browse
 * dialog, and then closes. Updated records how the name was supplied and stays None when the view
 * is closed without adding. The caller reads Updated and NewServerName after its ShowDialog call
 * returns.
 */
using Caliburn.Micro;

using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel.RMS;


namespace LicensingDashboard.ViewModels.RMS.Dialogs
{
    public class AddRMSserverViewModel : ViewModelBase
    {
        private readonly IWindowManager _wdwMgr;
        private readonly IEventAggregator _evtAgg;
        private readonly ServerListRMS _regRMS;

        private string _newServerName;

        //----------------------------------
        // Constructor

        public AddRMSserverViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg, ServerListRMS regRMS)
        {
            _wdwMgr = wdwMgr;
            _evtAgg = evtAgg;
            _regRMS = regRMS;

            Updated = eRMSserverAdded.None;
        }

        //----------------------------------
        // Properties

        public eRMSserverAdded Updated { get; private set; }

        public string NewServerName
        {
            get { return _newServerName; }
            set
            {
                if (_newServerName == value)
                    return;
                _newServerName = value;
                NotifyOfPropertyChange(() => NewServerName);
                // CanAdd depends on the name, so its change is raised too and Caliburn re-checks
                // the Add guard.
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        //----------------------------------
        // Browse command

        public void Browse()
        {
            clearStatusBar(loc(), "btnBrowse RMS");

            //------------------------

            // Temporarily hide the Dialog while the browse location dialog is active;
            // otherwise, the parent will not allow it to be brought for focus.

            _theView.Visibility = System.Windows.Visibility.Hidden;

            //-------

            BrowseRMSserversViewModel dialogVM = new BrowseRMSserversViewModel(_wdwMgr, _evtAgg, _regRMS);
            // Blocks until the browse dialog closes; its Updated and SelectedServer are read
            // afterwards.
            _wdwMgr.ShowDialog(dialogVM);

            //-------

            _theView.Visibility = System.Windows.Visibility.Visible;

            //-------

            _evtAgg.PublishOnUIThread(ScreenControl.ForOtherDialog());

            //------------------------

            if (!dialogVM.Updated)
                return;

            // A picked server fills in the name and closes this dialog at once, marked as found on
            // the network, without waiting for Add.
            NewServerName = dialogVM.SelectedServer.ServerName;
            add(eRMSserverAdded.AddedFromNetworkProbe);
        }

        //----------------------------------
        // Add command

        public void Add()
        {
            clearStatusBar(loc(), "btnAdd RMS");
            add(eRMSserverAdded.AddedFromUI);
        }

        private void add(eRMSserverAdded howAdded)
        {
            // Updated is set before closing so the value is ready when the caller's ShowDialog
            // returns.
            Updated = howAdded;
            _theView.Close();
        }

        //----------------------------------
        // Close

        public void CloseView()
        {
            clearStatusBar(loc(), "btnClose RMS");
            // Closing here leaves Updated at None, so the caller adds nothing.
            _theView.Close();
        }

        public bool CanAdd { get { return !string.IsNullOrEmpty(NewServerName); } }
    }
}
