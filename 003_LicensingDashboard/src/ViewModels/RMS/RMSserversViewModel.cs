/*
 * Edits the ordered list of preferred RMS servers and shows the features of one chosen server.
 * PreferredServers is a working copy of the ServerListRMS list. Adding, deleting and drag-moving
 * change only this copy and set IsPreferredListChanged, and SaveChanges hands a renumbered list to
 * ServerListRMS to queue. When ServerListRMS raises UpdatedFromRegistry, the copy is rebuilt and
 * both change flags are cleared. Features for the server in ShowFeaturesServer arrive through
 * ServerFeaturesRetrieved, and RMSdataRequest messages from other screens are answered from
 * ServerListRMS.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caliburn.Micro;

using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.ViewModels.Helpers;
using LicensingDashboard.ViewModels.RMS.Dialogs;

using RMS_WrapperLib;
using RMS_WrapperLib.Helpers;

namespace LicensingDashboard.ViewModels.RMS
{
    public class RMSserversViewModel : ViewModelBase, IHandle<RMSdataRequest>
    {
        private readonly IEventAggregator _evtAgg;
        private readonly IWindowManager _wdwMgr;
        private readonly ServerListRMS _regRMS;

        /// <summary>
        /// Compares parsed version values so that, within one product, the newest version is listed
        /// first.
        /// </summary>
        private readonly CompareVersion _versionComparer = new CompareVersion();

        private BindableCollection<ServerRMS> _preferredServers;
        private bool _isEmptyPreferredServerList;
        private ServerRMS _showFeaturesServer;
        private BindableCollection<RMSFeature> _serverFeaturesList;
        /// <summary>
        /// Set by any edit of the list and cleared when a reload from the registry arrives.
        /// </summary>
        private bool _isPreferredListChanged;
        /// <summary>
        /// True from SaveChanges until UpdatedFromRegistry fires, so BeforeLeavingScreen does not
        /// prompt again for changes that are already queued.
        /// </summary>
        private bool _saveChangesPosted = false;

        //----------------------------------
        // Constructor

        public RMSserversViewModel(IEventAggregator evtAgg, IWindowManager WdwMgr, ServerListRMS regRMS)
        {
            _evtAgg = evtAgg;
            _wdwMgr = WdwMgr;
            _regRMS = regRMS;

            // Subscribing registers this view model for the RMSdataRequest messages handled in
            // Handle.
            _evtAgg.Subscribe(this);

            PreferredServers = new BindableCollection<ServerRMS>(regRMS.PreferredServerList);
            setIsEmptyPreferredServerList();

            // Runs when ServerListRMS reports a reload from the registry. The working copy is
            // replaced, which drops unsaved edits, and the features panel is closed if its server
            // is no longer preferred.
            _regRMS.UpdatedFromRegistry += () =>
            {
                PreferredServers = new BindableCollection<ServerRMS>(_regRMS.PreferredServerList);
                setIsEmptyPreferredServerList();

                IsPreferredListChanged = false;

                if (ShowFeaturesServer != null)
                {
                    if (!_regRMS.PreferredServerNamesUC.Contains(ShowFeaturesServer.ServerNameUC))
                        ShowFeaturesServer = null;
                }

                _saveChangesPosted = false;

                showStatusInfo("RMS Server changes saved");
            };

            // Features come in per server. Only the result for the server currently shown replaces
            // the list, matched by upper-case name, and it is sorted the same way as in the
            // ShowFeaturesServer setter.
            _regRMS.ServerFeaturesRetrieved += (ServerRMS server) =>
            {
                if (ShowFeaturesServer == null)
                    return;

                if (server.ServerNameUC == ShowFeaturesServer.ServerNameUC)
                    ServerFeaturesList = new BindableCollection<RMSFeature>(server.FeaturesAsync
                                      .OrderBy(x => x.ProductNameAbbrev2.DisplayOrder())
                                      .ThenByDescending(x => x.VersionStr.ToVersion(), _versionComparer));
            };
        }

        //----------------------------------
        // Commands

        public void AddServer()
        {
            clearStatusBar(loc(), "btn AddServer");

            //--------------------------

            _evtAgg.BeginPublishOnUIThread(ScreenControl.ForOtherDialog());

            // ShowDialog blocks until the dialog closes, and the ForOtherDialog and
            // RestoreNormalScreen messages are published around that time.
            AddRMSserverViewModel dialogViewModel = new AddRMSserverViewModel(_wdwMgr, _evtAgg, _regRMS);
            _wdwMgr.ShowDialog(dialogViewModel);

            _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());

            //-------

            if (dialogViewModel.Updated == eRMSserverAdded.None)
                return;

            // Have to double-check, because a server may have been added through
            // RMS Location Browser that was also just added through the UI text box.

            var listAfterDialogCompleted = from x in PreferredServers
                                           select x.ServerName.ToUpper();

            // Names are compared in upper case, so typing "server1" when "SERVER1" is already
            // preferred adds nothing.
            string serverToAddUC = dialogViewModel.NewServerName.ToUpper();
            if (listAfterDialogCompleted.Contains(serverToAddUC))
                return;

            // See if we already have a server that was possibly brought in
            // from SMS or SMC registry keys

            var matchingSvr = _regRMS.AllServers.FirstOrDefault(x => x.ServerNameUC == serverToAddUC);
            if (matchingSvr == null)
            {
                // Completely new to us

                bool foundOnNetwork = dialogViewModel.Updated == eRMSserverAdded.AddedFromNetworkProbe;
                // A new server gets order Count + 1 and goes at the end: with three preferred
                // servers it gets order 4.
                matchingSvr = ServerRMS.CreatePreferredServer(PreferredServers.Count + 1, dialogViewModel.NewServerName, foundOnNetwork);
                PreferredServers.Add(matchingSvr);
            }
            else
            {
                // Add to the preferred list

                PreferredServers.Add(matchingSvr);
                matchingSvr.InPreferredList = true;
                // A known server may still carry an old Order, so renumbering gives it the order
                // that matches its new place at the end.
                reNumberPreferredServers();
            }

            // Adding to the collection in place bypasses the PreferredServers setter, so the empty
            // flag is refreshed by hand.
            setIsEmptyPreferredServerList();

            IsPreferredListChanged = true;
        }

        public void DeletePreferredServer(ServerRMS rmsServer)
        {
            clearStatusBar(loc(), "btnDeleteServer " + rmsServer.ServerName);

            //--------------------------

            PreferredServers.Remove(rmsServer);
            rmsServer.InPreferredList = false;
            // Renumbering keeps the orders at 1..n with no gaps: deleting order 2 of 3 leaves the
            // others at 1 and 2.
            reNumberPreferredServers();
            setIsEmptyPreferredServerList();

            if (ShowFeaturesServer != null)
            {
                // Closes the features panel if it shows the deleted server.
                if (ShowFeaturesServer.ServerNameUC == rmsServer.ServerNameUC)
                    ShowFeaturesServer = null;
            }

            IsPreferredListChanged = true;
        }

        //----------------------------------
        // Preferred Servers List

        public BindableCollection<ServerRMS> PreferredServers
        {
            get { return _preferredServers; }
            set
            {
                if (_preferredServers == value)
                    return;
                _preferredServers = value;
                NotifyOfPropertyChange(() => PreferredServers);

                setIsEmptyPreferredServerList();
            }
        }

        private void setIsEmptyPreferredServerList()
        {
            IsEmptyPreferredServerList = PreferredServers.Count == 0;
        }

        public bool IsEmptyPreferredServerList
        {
            get { return _isEmptyPreferredServerList; }
            set
            {
                if (_isEmptyPreferredServerList == value)
                    return;
                _isEmptyPreferredServerList = value;
                NotifyOfPropertyChange(() => IsEmptyPreferredServerList);
                // IsNotEmptyPreferredServerList is derived from this flag, so its change is raised
                // here as well.
                NotifyOfPropertyChange(() => IsNotEmptyPreferredServerList);
            }
        }

        public bool IsNotEmptyPreferredServerList { get { return !IsEmptyPreferredServerList; } }

        //----------------------------------
        // Show Server Features List (local and https)

        public void ShowPreferredLicenses(ServerRMS rmsServer)
        {
            clearStatusBar(loc(), "btnShowLicenses on server " + rmsServer.ServerName);

            //--------------------------

            ShowFeaturesServer = rmsServer;
        }

        public ServerRMS ShowFeaturesServer
        {
            get { return _showFeaturesServer; }
            set
            {
                if (_showFeaturesServer == value)
                    return;
                _showFeaturesServer = value;
                NotifyOfPropertyChange(() => ShowFeaturesServer);
                NotifyOfPropertyChange(() => AnyShowFeaturesServer);

                // Clearing the server leaves an empty list rather than null for the view to bind
                // to.
                if (value == null)
                {
                    ServerFeaturesList = new BindableCollection<RMSFeature>();
                }
                else
                {
                    // Sorts by the product's display order, then by version with the newest first.
                    var sorted = value.FeaturesAsync
                                      .OrderBy(x => x.ProductNameAbbrev2.DisplayOrder())
                                      .ThenByDescending(x => x.VersionStr.ToVersion(), _versionComparer);
                    ServerFeaturesList = new BindableCollection<RMSFeature>(sorted);
                }
            }
        }

        public bool AnyShowFeaturesServer { get { return ShowFeaturesServer != null; } }

        public BindableCollection<RMSFeature> ServerFeaturesList
        {
            get { return _serverFeaturesList; }
            set
            {
                if (_serverFeaturesList == value)
                    return;
                _serverFeaturesList = value;
                NotifyOfPropertyChange(() => ServerFeaturesList);
            }
        }

        //----------------------------------
        // Drag / drop move server in list

        internal void MovePreferredServer(int srcNdx, int destNdx)
        {
            clearStatusBar(loc(), $"drag MoveServer srcNdx={srcNdx} to destNdx={destNdx}");

            //--------------------------

            // A drop outside the rows (negative destNdx) or onto the server's own row moves nothing.
            if (destNdx < 0 || destNdx == srcNdx)
                return;

            // The target's order number is saved before the removal, because removing the source
            // shifts later rows up by one. Example with servers A to D at rows 0 to 3 and orders 1
            // to 4: moving row 0 to row 2 saves order 3, finds it at row 1 after the removal, and
            // inserts at row 2 because the move goes down, giving B, C, A, D. Moving row 3 to row
            // 1 saves order 2, finds it still at row 1, and inserts there, giving A, D, B, C.
            int destOrderAtInsert = 0;
            if (destNdx >= 0)
                destOrderAtInsert = PreferredServers[destNdx].Order;

            ServerRMS tmpSvr = PreferredServers[srcNdx];
            PreferredServers.RemoveAt(srcNdx);

            var findTargetNdx = from x in PreferredServers.Select((x, ndx) => new { Order = x.Order, ndx = ndx })
                                where x.Order == destOrderAtInsert
                                select x;

            int targetNdx = findTargetNdx.First().ndx;
            if (srcNdx < destNdx)
                targetNdx++;

            PreferredServers.Insert(targetNdx, tmpSvr);

            reNumberPreferredServers();

            IsPreferredListChanged = true;
        }

        private void reNumberPreferredServers()
        {
            // After this runs, each Order equals the row position plus one, and
            // MovePreferredServer looks rows up by that value.
            for (int ndx = 0; ndx < PreferredServers.Count; ndx++)
                PreferredServers[ndx].Order = ndx + 1;
        }

        //----------------------------------
        // Has the Preferred Server List changed?

        public bool IsPreferredListChanged
        {
            get { return _isPreferredListChanged; }
            set
            {
                if (_isPreferredListChanged == value)
                    return;
                _isPreferredListChanged = value;
                NotifyOfPropertyChange(() => IsPreferredListChanged);
            }
        }

        //----------------------------------
        // About to leaving the screen

        public void BeforeLeavingScreen()
        {
            // Asks about saving only when there are edits and no save has been queued since the
            // last reload.
            if (!IsPreferredListChanged)
                return;

            if (_saveChangesPosted)
                return;

            //-----------------

            _evtAgg.BeginPublishOnUIThread(ScreenControl.ForOtherDialog());

            SaveChangesViewModel dialogViewModel = new SaveChangesViewModel();
            // Blocks until the user answers, and DoSave decides whether the edits are queued. If
            // they are not, IsPreferredListChanged stays set.
            _wdwMgr.ShowDialog(dialogViewModel);

            _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());

            //-------

            if (!dialogViewModel.DoSave)
                return;

            SaveChanges();
        }

        //----------------------------------
        // Save Changes command

        public void SaveChanges()
        {
            clearStatusBar(loc(), "saveChanges");

            _saveChangesPosted = true;
            // Builds an entry for each row from its name and FoundOnNetwork, numbered by position,
            // so the second row is saved with order 2.
            _regRMS.EnqSaveChanges(PreferredServers.Select((x, ndx) => ServerRMS.CreatePreferredServer(ndx + 1, x.ServerName, x.FoundOnNetwork)).ToList());
        }

        //----------------------------------
        // Admin for remote location installation

        public bool IsAdmin { get { return App.IsAdmin; } }

        //----------------------------------
        // From other screen requesting RMS data

        public void Handle(RMSdataRequest message)
        {
            // Answers from ServerListRMS, so other screens get its list and not the unsaved edits
            // in PreferredServers.
            RMSdataResponse response = new RMSdataResponse()
            {
                PreferredServers = _regRMS.PreferredServerList,
                ProductList = _regRMS.ProductList,
                ServerLastUsed = _regRMS.ServerLastUsedName
            };

            _evtAgg.BeginPublishOnUIThread(response);
        }
    }
}
