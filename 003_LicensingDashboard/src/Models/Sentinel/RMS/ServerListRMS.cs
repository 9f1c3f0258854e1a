using Caliburn.Micro;
using LicensingDashboard.Models.LicenseService;
using LicensingDashboard.Models.Sentinel.RMS.ProductTree;
using ZalriVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LicensingDashboard.Models.Sentinel.RMS
{
    public class ServerListRMS : 
                IHandle<LicenseServiceResponse>
            ,   IHandle<ServerRMS>
    {
        // Win compatible delimiter (mac can also have ',' rather than ':')
        private const char _separatorChar = '~';
        private readonly OrderedServers_Comparer _orderedServers_comparer = new OrderedServers_Comparer();

        // Common ONLY because they both use the same registry source
        public event Action UpdatedFromRegistry;
        public event Action<ServerRMS> ServerFeaturesRetrieved;

        public ProductListRMS ProductList { get; set; } = new ProductListRMS();

        #region Create

        /// <summary>
        /// Subscribing first means feature and license-service replies can reach this list as soon
        /// as it exists.
        /// </summary>
        public ServerListRMS(IEventAggregator evtAgg, IProductView pv)
        {
            evtAgg.Subscribe(this);

            // Default assignment, even if no values set
            ServerRMS mrServerUsed = getMostRecentlyUsedServer(pv);
            List<ServerRMS> prefServerList = readPreferredServersFromRegistry(pv);

            // Just one list of ServerRMS ... "AllServerRMS"
            AllServers = makeAllServersList(mrServerUsed, prefServerList);

            // Build product tree structure
            createProductList();
        }


        /// <summary>
        /// An empty registry value yields no servers, because splitting "" would give one blank
        /// name. Order is one-based: "a~b" gives a=1 and b=2.
        /// </summary>
        private List<ServerRMS> readPreferredServersFromRegistry(IProductView pv)
        {
            string queryList = pv.GetLSQueryList();
            List<ServerRMS> servers;
            if (queryList.Length == 0)
                servers = new List<ServerRMS>();
            else
            {
                // Empty segments, such as from "a~~b", are kept and become servers with blank
                // names.
                string[] splitItems = queryList.Split(_separatorChar);
                servers= splitItems
                    .Select((x, ndx) => ServerRMS.CreatePreferredServer(ndx+1, x, false))
                    .ToList();
            }

            return servers;
        }


        /// <summary>
        /// The MRU server goes first only when it is not already in the preferred list. Otherwise
        /// the preferred entry is flagged as LS host, so the name never appears twice.
        /// </summary>
        private List<ServerRMS> makeAllServersList(ServerRMS mrServerUsed, List<ServerRMS> prefServerList)
        {
            List<ServerRMS> all = new List<ServerRMS>();
            if (mrServerUsed != null)
            {
                // If they is a match with in the preferred list then set flag
                // otherwise add the MRU
                ServerRMS matchingPrefServer = prefServerList.FirstOrDefault(x => x.ServerNameUC == mrServerUsed.ServerNameUC);
                if (matchingPrefServer == null)
                    all.Add(mrServerUsed);
                else
                    matchingPrefServer.IsLSHost = true;
            }
            all.AddRange(prefServerList);

            return all;
        }


        #endregion

        public void UpdateMostRecentlyUsedServer(IProductView pv)
        {
            ServerRMS newMruServerUsed = getMostRecentlyUsedServer(pv);

            // If there's no current [Now that we can't reset MRU] just make sure
            // that the previous one is no longer the primary server
            if (newMruServerUsed == null)
            {
                // ServerLastUsed is evaluated again on every access because it searches AllServers
                // each time.
                if (ServerLastUsed == null) return;
                ServerLastUsed.IsLSHost = false;
                return;
            }

            // Bail if both the previous and current are the same
            if (ServerLastUsed != null)
            {
                // Names are compared case-insensitively, here and in FindServerByName below.
                if (newMruServerUsed.ServerNameUC == ServerLastUsed.ServerNameUC)
                    return;
                ServerLastUsed.IsLSHost = false;
            }

            // If the new server is in the list then use it, otherwise add it
            ServerRMS found = FindServerByName(newMruServerUsed.ServerName);
            if (found == null)
                AllServers.Add(newMruServerUsed);
            else
                found.IsLSHost = true;
        }


        private ServerRMS getMostRecentlyUsedServer(IProductView pv)
        {
            string mruServerName = pv.GetLSHost();
            ServerRMS mruServer = null;
            if (!string.IsNullOrEmpty(mruServerName))
                mruServer = ServerRMS.CreateLSHostServer(mruServerName);

            return mruServer;
        }


        #region Public Members


        // The total list of servers read
        public List<ServerRMS> AllServers  { get; set; }

        // Only one server will be the 'primary'
        // Its features will be displayed - all others will be summary
        public ServerRMS ServerLastUsed
        {
            get => AllServers.FirstOrDefault(x => x.IsLSHost);
        }

        // We can only have preferred servers in the list but
        // not have the Most-Recently-Used in it [set to false]
        public List<ServerRMS> PreferredServerList
        {
            // This builds a fresh list on each read, so adding to the result does not change
            // AllServers.
            get => AllServers.Where(x => x.InPreferredList).ToList();
        }

        // The preferred server list will have the most-recently-used server within a single
        // session in the Tibbo PreferredOrMruServerList (i.e. the text of the combo is NOT cleared if a user
        // chooses an item from the combo list).  Put the two together so that the textbox can show the possible combinations
        // after a utility app startup
        public List<ServerRMS> PreferredOrMostRecent_ServerList
        {
            get
            {
                if (ServerLastUsed == null)
                    return PreferredServerList;

                // Tibbo wouldn't filter servers that are already in the list
                // PreferredOrMruServerNames(...)
                if (PreferredServerList.Contains(ServerLastUsed, _orderedServers_comparer))
                    return PreferredServerList;

                // The Perferred Server List will NOT contain the Most Recently Used Server
                List<ServerRMS> both = PreferredServerList
                    .Select(x => x)
                    .ToList();
                both.Add(ServerLastUsed);

                return both;
            }
        }

        public string ServerLastUsedName
        {
            get => (ServerLastUsed == null) ? string.Empty : ServerLastUsed.ServerName;
        }

        // The preferred server list will have the most-recently-used server within a single
        // session in the Tibbo PreferredOrMruServerList (i.e. the text of the combo is NOT cleared if a user
        // chooses an item from the combo list).  Put the two together so that the textbox can show the possible combinations
        // after a utility app startup
        public List<string> PreferredServerNames
        {
            get => PreferredServerList
                        .Select(x => x.ServerName)
                        .ToList();
        }
        public List<string> PreferredServerNamesUC
        {
            get => PreferredServerList
                        .Select(x => x.ServerName.ToUpper())
                        .ToList();
        }


        // It's allowed to pass names that do not exist in the list now -- if they get into the
        // wild, it's the responsiblity of the callers to filter this out UNLESS they want the
        // servers they enter to appear in the dropdown
        public ServerRMS FindServerByName(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
                return null;

            ServerRMS found = AllServers.FirstOrDefault(x => x.ServerNameUC == serverName.ToUpper());

            return found;
        }
        
        
        #endregion


        #region Public Methods

        public void EnqGetMostRecentUsedServerFeatures()
        {
            ServerLastUsed?.GetFeaturesAsync();
        }

        public void RaiseRegistryUpdated()
        {
            UpdatedFromRegistry?.Invoke();
        }

        /// <summary>
        /// The registry is not changed here. Handle refreshes it once the license service confirms
        /// UpdateRMSserverList.
        /// </summary>
        public void EnqSaveChanges(List<ServerRMS> newPreferredServerList)
        {
            App.Licensing.AddRequest(LicenseServiceRequest.Request_UpdateRMSServerList(newPreferredServerList), loc());
        }

        #endregion

        #region IHandle<>

        // Send the list of new servers to the LicenseService
        // Only called for Preferred list requests
        public void Handle(LicenseServiceResponse licResp)
        {
            if (!licResp.IsOK) return;

            // Responses after these will work, just need to unblock the main thread
            if (licResp.Rqst.RqstType != eLicenseRqst.UpdateRMSserverList) return;

            // A new ProductView is created here instead of reusing the view passed to the
            // constructor.
            RefreshFromRegistry(new ProductView());

            UpdatedFromRegistry?.Invoke();
        }

        public void RefreshFromRegistry(IProductView pv)
        {
            // Default assignment, even if no values set
            ServerRMS mrServerUsed   = getMostRecentlyUsedServer(pv);
            List<ServerRMS> prefServerList = readPreferredServersFromRegistry(pv);

            // Just one list of ServerRMS ... "AllServerRMS"
            List<ServerRMS> newAllServers = makeAllServersList(mrServerUsed, prefServerList);

            // These previous AllService list might have 'found on network' stats which we want to save before tipping it over
            IEnumerable<ServerRMS> inBothList = newAllServers.Intersect(AllServers, _orderedServers_comparer);
            // Intersect is lazy, so it is evaluated here, before AllServers is replaced two lines
            // below.
            foreach (ServerRMS inBoth in inBothList)
            {
                ServerRMS srvr = AllServers.First(x => x.ServerNameUC == inBoth.ServerNameUC);
                inBoth.CopyFeatures(srvr);
            }

            // Any old server object held elsewhere no longer belongs to AllServers after this
            // swap.
            AllServers = newAllServers;

            // Build product tree structure
            createProductList();

        }


        // 1) It will get enqued here the FIRST TIME for when the dashboard starts
        //   after features needs to be read.  Future clicks will look at a saved value
        // 2) If the registry save is called, then the most-recentlyuseed-server will be
        //   updated.  This server will either
        //   a) be in the list and we don't touch it (it's been tested)
        //   b) not be in the list so new features are needed --> clear the old ones (if they exist)
        public void Handle(ServerRMS server)
        {
            // Failed replies are ignored, so ServerFeaturesRetrieved is raised only after success
            // and the tree is rebuilt only then.
            bool ok = server.FeatureState == eFeatureState.Success;
            if (!ok) return;

            createProductList();

            ServerFeaturesRetrieved?.Invoke(server);
        }


        /// <summary>
        /// The tree is rebuilt from scratch each time, so clicked and highlighted state on old
        /// ProductVersionRMS items is lost.
        /// </summary>
        private void createProductList()
        {
            var flattened = AllServers.SelectMany(s => s.FeaturesAsIs, (parent, child) => new
            {
                Server         = parent,
                ProductName    = child.ProductName,
                ProductVersion = child.VersionStr
            });

            // Products appear in the order their first feature is met, with servers taken in
            // AllServers order.
            ProductList = new ProductListRMS();
            foreach (var flatItem in flattened)
            {
                // Item given back to us from the LicenseServer
                var prod = ProductList.FirstOrDefault(x => x.ProductName == flatItem.ProductName);
                if (prod == null)
                {
                    prod = new ProductRMS(flatItem.ProductName);
                    ProductList.Add(prod);
                }

                prod.Add(flatItem.ProductVersion, flatItem.Server);
            }
        }
        #endregion


        private string loc([CallerMemberName] string memberName = "")
        {
            return GetType().Name + "." + memberName;
        }
    }
}
