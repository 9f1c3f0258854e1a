using Caliburn.Micro;
using RMS_WrapperLib;
using RMS_WrapperLib.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LicensingDashboard.Models.Sentinel.RMS
{
    /// <summary>
    /// Server state:
    /// ------------
    /// -- Found on Network     : Whether obtained from sock_open or DLM.FeaturesAsync
    /// -- Last To Be Server    : Only 1
    /// -- In Preferred Server  : Saved in registry
    /// ---- List can be empty?! 
    /// 
    /// Requirement: On startup
    /// -----------------------
    /// Only the last to be server need to get features
    /// 
    /// Requirement: When dashboard is up
    /// ---------------------------------
    /// All servers get features on the click of a version
    /// ... BUT saved off so we don't keep redoing it.  Need to refresh
    /// ... when the registry is saved (add/remove servers).  Feature
    /// ... refresh needs to be done.
    /// ... NOTE: not needed any more because i disallow dbl-clk for new servers
    /// 
    /// Requirements:
    /// -----------------------
    /// 
    /// MRU and Preferred are separate from the 'tochter' (daughter)
    /// Never get features during non-UI calls to
    ///  - Create
    ///  - CreateFromPreferences
    ///  - CreateMru...(val)
    ///  - FromSentinel()
    ///  
    /// After creation, when an UI element asks for ReferencedByFeature host, then get it
    /// When the UI element asks for daughter DataGrid get it
    /// 
    /// Othewise, keep the data a simple as it can be
    /// </summary>
    public class ServerRMS : PropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// One comparer instance is shared by every server because SetFeatures uses it on each
        /// successful feature reply.
        /// </summary>
        private static readonly CompareVersion _versionComparer = new CompareVersion();

        private bool  _inPreferredList;
        private int   _order;
        private string _serverName;
        private string _totalLicensesStr;
        private bool   _foundOnNetwork;

        #endregion

        // Creation
        // ========
        //   - Tries to put effort into creating features
        //   - Used for MRU, Preferred
        public static ServerRMS CreateLSHostServer(string serverName)
        {
            // The MRU server starts with no Order and is not flagged as preferred; ServerListRMS
            // decides whether it merges with a preferred entry.
            return new ServerRMS(serverName) { IsLSHost = true };
        }

        public static ServerRMS CreatePreferredServer(int ndx, string serverName)
        {
           return new ServerRMS(ndx, serverName) { InPreferredList = true };
        }

        public static ServerRMS CreatePreferredServer(int ndx, string serverName, bool foundOnNetwork)
        {
            return new ServerRMS(ndx, serverName) { InPreferredList = true, FoundOnNetwork = foundOnNetwork };
        }

        /// <summary>
        /// Only the name is taken from the RMS server, and Order stays zero until something assigns
        /// it.
        /// </summary>
        public static ServerRMS FromSentinel(RMS_Server server)
        {
            // Ndx will be re-assigned after compilation
            return new ServerRMS(server.Name);
        }

        private ServerRMS(int ndx, string serverName) : this(serverName)
        {
            Order = ndx;
        }


        public List<RMSFeature> FeaturesAsIs { get; private set; } = new List<RMSFeature>();

        /// <summary>
        /// ServerNameUC is fixed here, so later renames through ServerName do not change equality
        /// matching in OrderedServers_Comparer.
        /// </summary>
        private ServerRMS(string serverName)
        {
            ServerName      = serverName;
            ServerNameUC    = serverName.ToUpper();
            FeatureState     = eFeatureState.None;
        }


        // Only a single server will be the last one used to get
        // features.
        public bool IsLSHost { get; set; }

        // The server could be in both the Preferred And MRU lists
        // At time of creation, it may not be in the preferred list
        public bool InPreferredList
        {
            get => _inPreferredList;
            set
            {
                if (_inPreferredList == value) return;

                _inPreferredList = value;
                NotifyOfPropertyChange(() => InPreferredList);
            }
        }

        #region Clone()

        /// <summary>
        /// IsLSHost and Order are not copied, so a clone is never the LS host and has Order zero.
        /// </summary>
        public ServerRMS Clone()
        {
            ServerRMS clone = new ServerRMS(ServerName)
            {
                InPreferredList = InPreferredList,
                FeatureState    = FeatureState,
                GetFeaturesError = GetFeaturesError,
                TotalLicensesStr = TotalLicensesStr,
                FoundOnNetwork  = FoundOnNetwork,
                FeaturesAsIs    = FeaturesAsIs
                                        .Select(x => x.Clone())
                                        .ToList()
            };
            return clone;
        }

        /// <summary>
        /// Features are kept only where ProductNameAbbrev2 equals the argument; features with no
        /// known product have a null abbreviation and are dropped unless null is passed. The
        /// licence total stays the server's.
        /// </summary>
        public ServerRMS Clone(string onlyFeaturesForProductNameAbbrev2)
        {
            ServerRMS clone = new ServerRMS(ServerName)
            {
                InPreferredList   = InPreferredList,
                FeatureState      = FeatureState,
                GetFeaturesError  = GetFeaturesError,
                TotalLicensesStr  = TotalLicensesStr,
                FoundOnNetwork    = FoundOnNetwork,
                FeaturesAsIs      = FeaturesAsIs
                                        .Where(x => x.ProductNameAbbrev2 == onlyFeaturesForProductNameAbbrev2)
                                        .Select(x => x.Clone())
                                        .ToList()
            };
            return clone;
        }
        #endregion


        #region Features (The last server used to get features manages it)
        //
        // Features()
        // ----------
        //  unassigned       -> GetFeaturesAsync()
        //  Getting features -> pare                : Should only ever be at the top or bottom of List
        //  fail: error      -> recreate top/bottom : Should only ever be top or bottom
        //  success          -> FeaturesAsIs
        //
        public eFeatureState FeatureState { get; private set; }
        public bool FeaturesNeverRequested => FeatureState == eFeatureState.None;
        public bool FeaturesObtained       => FeatureState == eFeatureState.Success;
        public string GetFeaturesError { get; private set; }


        /// <summary>
        /// Reading this property can queue a server request as a side effect, but it returns the
        /// current list at once, which is empty until SetFeatures runs.
        /// </summary>
        public List<RMSFeature> FeaturesAsync
        {
            get
            {
                if (FeatureState == eFeatureState.None) GetFeaturesAsync();
                return FeaturesAsIs;
            }
        }

        public bool AnyLicenses => FeaturesAsIs.Count > 0;
        public bool NoLicenses  => !AnyLicenses;


        /// <summary>
        /// The guard only blocks a repeat while a request is pending; a server in Error or Success
        /// state queues a new request when this is called.
        /// </summary>
        public void GetFeaturesAsync()
        {
            if (FeatureState == eFeatureState.Requested) return;

            FeatureState = eFeatureState.Requested;
            App.Sentinel.AddRequest(SentinelRequest.GetServerFeatures(this), null);
        }


        /// <summary>
        /// A failed set-server status is checked before the get-features status, so
        /// GetFeaturesError reports the earlier failure.
        /// </summary>
        public void SetFeatures(RMSServerFeatures rmsFeats)
        {
            if (rmsFeats.SetServerStatus != eSetServerStatus.Success)
            {
                FeatureState     = eFeatureState.Error;
                GetFeaturesError = rmsFeats.SetServerStatus.ToString();
                TotalLicensesStr = string.Empty;
                FoundOnNetwork   = false;

                return;
            }
            if (rmsFeats.GetFeaturesStatus != eGetFeaturesStatus.Success)
            {
                FeatureState     = eFeatureState.Error;
                GetFeaturesError = rmsFeats.GetFeaturesStatus.ToString();
                TotalLicensesStr = string.Empty;
                FoundOnNetwork   = false;

                return;
            }

            FeatureState = eFeatureState.Success;
            // The abbreviation must be filled in before sorting, because the sort and the filtered
            // Clone both key on it.
            foreach (RMSFeature f in rmsFeats.FeatureList)
                f.ProductNameAbbrev2 = LicensingDashboard.Models.Product.Identity.AllProducts.GetProductFromRMSfeatureName(f.ProductName)?.Abbrev2;

            // Features are sorted by product abbreviation ascending, then version newest first,
            // using the CompareVersion comparer.
            FeaturesAsIs = rmsFeats.FeatureList
                .OrderBy    (x => x.ProductNameAbbrev2)
                .ThenByDescending(x => x.Version, _versionComparer)
                .ToList();

            // Example: features with 5, 3 and 2 licenses give the string "10"; an empty list gives
            // "0".
            TotalLicensesStr = FeaturesAsIs.Sum(x => x.TotalLicenses).ToString();
            FoundOnNetwork   = true;
        }


        /// <summary>
        /// Status fields are copied even when the source never requested features, so a stale error
        /// can carry over.
        /// </summary>
        public void CopyFeatures(ServerRMS src)
        {
            FeatureState     = src.FeatureState;
            GetFeaturesError = src.GetFeaturesError;
            TotalLicensesStr = src.TotalLicensesStr;
            FoundOnNetwork   = src.FoundOnNetwork;

            // Reading src.FeaturesAsync can queue a request on the source if its state is None, so
            // this early return avoids that.
            if (FeatureState == eFeatureState.None) return;

            // The list is shared by reference with the source, not copied.
            FeaturesAsIs = src.FeaturesAsync;
        }

        #endregion

        #region Public Properties 

        // This corresponds 1:1 with how it appears in the registry
        // Column data will be sorted purely off of this
        public int Order
        {
            get => _order;
            set
            {
                if (_order == value) return;

                _order = value;
                NotifyOfPropertyChange(() => Order);
            }
        }

        public string ServerNameUC        { get; }
        // User can change the name to a new value
        public string ServerName
        {
            get => _serverName;
            set
            {
                if (_serverName == value) return;

                _serverName = value;
                NotifyOfPropertyChange(() => ServerName);
            }
        }

        // Both sock_open() and GetProductKeyStatus() and provide this value
        // On single RMS call it's not known if it contains features.  It may be.  Will get features if it does
        public string TotalLicensesStr
        {
            get => _totalLicensesStr;
            set
            {
                if (_totalLicensesStr == value) return;

                _totalLicensesStr = value;
                NotifyOfPropertyChange(() => TotalLicensesStr);
            }
        }

        // This value is available from calling either sock_open() or GetProductKeyStatus()
        // This server matches a value in those lists
        public bool FoundOnNetwork
        {
            get => _foundOnNetwork;
            set
            {
                if (_foundOnNetwork == value) return;

                _foundOnNetwork = value;
                NotifyOfPropertyChange(() => FoundOnNetwork);
            }
        }


        #endregion
    }
}
