/*
 * Shows network servers that are not yet in a given server list, so the user can pick one. The
 * constructor sets the probing state and asks App.Sentinel for all servers. Handle(RMSServers)
 * keeps only servers flagged IsRISAcustomServer that are not already in _regRMS, then moves to the
 * found or none-found state. Choose sets Updated before closing, and the caller reads it together
 * with SelectedServer.
 */
using System.Linq;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.RMS;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using Caliburn.Micro;
using ClientProgramKeyLib;
using RMS_WrapperLib;

namespace LicensingDashboard.ViewModels.RMS.Dialogs
{
    public class BrowseRMSserversViewModel : ViewModelBase, IHandle<RMSServers>
    {
        private readonly IWindowManager _wdwMgr;
        private readonly ServerListRMS _regRMS;

        public bool Updated { get; private set; }

        public BrowseRMSserversViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg, ServerListRMS regRMS)
        {
            _wdwMgr = wdwMgr;
            _regRMS = regRMS;
            evtAgg.Subscribe(this);

            BrowseRMS = eBrowseRMS.ProbingNetwork;
            App.Sentinel.AddRequest(SentinelRequest.GetAllRMSservers());
        }


        /// <summary>
        /// Each browse state is also offered as a static property that returns the matching
        /// eBrowseRMS value.
        /// </summary>
        public static eBrowseRMS ProbingNetwork
        {
            get { return eBrowseRMS.ProbingNetwork; }
        }

        public static eBrowseRMS NoServersFound
        {
            get { return eBrowseRMS.NoServersFound; }
        }

        public static eBrowseRMS ServersFound
        {
            get { return eBrowseRMS.ServersFound; }
        }

        private eBrowseRMS _browseRMS;

        public eBrowseRMS BrowseRMS
        {
            get { return _browseRMS; }
            set
            {
                // There is no equality check here: every assignment notifies and resets
                // HeaderText, which follows the state one to one.
                _browseRMS = value;
                NotifyOfPropertyChange(() => BrowseRMS);

                switch (value)
                {
                    case eBrowseRMS.ProbingNetwork:
                        HeaderText = "Searching Your Network...";
                        break;

                    case eBrowseRMS.NoServersFound:
                        HeaderText = "Network Search Complete";
                        break;

                    case eBrowseRMS.ServersFound:
                        HeaderText = "Choose Server";
                        break;
                }
            }
        }

        private string _headerText;

        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (_headerText == value) return;
                _headerText = value;
                NotifyOfPropertyChange(() => HeaderText);
            }
        }

        private BindableCollection<ServerRMS> _networkServers;

        public BindableCollection<ServerRMS> NetworkServers
        {
            get { return _networkServers; }
            set
            {
                if (_networkServers == value) return;
                _networkServers = value;
                NotifyOfPropertyChange(() => NetworkServers);
            }
        }

        private ServerRMS _selectedServer;

        public ServerRMS SelectedServer
        {
            get { return _selectedServer; }
            set
            {
                if (_selectedServer == value)
                    return;
                _selectedServer = value;
                NotifyOfPropertyChange(() => SelectedServer);
                // Choose is allowed only when a server is selected, so its availability is
                // announced with each change.
                NotifyOfPropertyChange(() => CanChoose);
            }
        }

        public void Choose()
        {
            clearStatusBar(loc("Choose", 98), "btnChoose RMS");
            // Updated is the only sign that a server was chosen; Cancel closes without setting it,
            // so it stays false.
            Updated = true;
            _theView.Close();
        }

        public bool CanChoose
        {
            get { return SelectedServer != null; }
        }

        public void Cancel()
        {
            clearStatusBar(loc("Cancel", 107), "btnCancel RMS");
            _theView.Close();
        }

        public void Handle(RMSServers servers)
        {
            var customRISAservers = from custom in servers.ServerList
                                    where custom.IsRISAcustomServer
                                    select ServerRMS.FromSentinel(custom);

            // Except removes found servers that OrderedServers_Comparer judges equal to one
            // already in _regRMS.AllServers. It also drops duplicates among the found servers,
            // because it yields distinct items. The query runs when the collection is built below.
            var newServers = customRISAservers.Except(_regRMS.AllServers, new OrderedServers_Comparer());

            NetworkServers = new BindableCollection<ServerRMS>(newServers);
            // An empty result after filtering counts as no servers found, even if the network
            // reply listed some.
            BrowseRMS = (NetworkServers.Count == 0) ? eBrowseRMS.NoServersFound : eBrowseRMS.ServersFound;
        }
    }
}
