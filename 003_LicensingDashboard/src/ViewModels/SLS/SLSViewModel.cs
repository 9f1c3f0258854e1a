/*
 * Shows the signed-in user's licences in three lists (subscription, standalone and network) and
 * keeps them current as event-aggregator messages arrive. An SLSUser message sets the login state,
 * which gates the lists' "Any" flags and the Renew command. An SLSLicenses message stores the
 * licences and rebuilds all three lists. A SentinelResponse that lists USB keys records which key
 * IDs are plugged in and rebuilds the standalone list so those keys are flagged. An SLSdataRequest
 * is answered with an SLSdataResponse that carries the latest stored data, which ToolsViewModel
 * collects for its snapshot file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using Caliburn.Micro;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.Models.SLS;
using LicensingDashboard.ViewModels.Helpers;
using LicensingDashboard.ViewModels.Key;
using SLSLib;

namespace LicensingDashboard.ViewModels.SLS
{
    [Export(typeof(IShell))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SLSViewModel : ViewModelBase, IHandle<SLSUser>, IHandle<SentinelResponse>, IHandle<SLSLicenses>, IHandle<SLSdataRequest>
    {
        /// <summary>
        /// Not used by any member of this class.
        /// </summary>
        readonly IWindowManager _wdwMgr;
        readonly IEventAggregator _evtAgg;
        /// <summary>
        /// Last licence message received. It stays null until the first one arrives, and Renew,
        /// CanRenew and the SentinelResponse handler all check or use it.
        /// </summary>
        SLSLicenses _slsLicenses;
        /// <summary>
        /// Set only by a logged-in SLSUser message, so after a logout it still holds the previous
        /// user.
        /// </summary>
        SLSUser _slsUser;
        BindableCollection<ExpiringLicense> _subscriptionLicenses;
        BindableCollection<FlattenedProductKeysExpDate> _flattenedStandaloneProducts;
        BindableCollection<ExpiringLicense> _networkLicenses;
        bool _isLoggedIn;
        /// <summary>
        /// The plain lists behind the bindable collections. They stay null until a licence message
        /// with a FeaturesList arrives, and they are what SLSdataRequest replies send.
        /// </summary>
        List<ExpiringLicense> _subscriptionLicenseList;
        List<StandaloneProduct> _standaloneProductsList;
        List<ExpiringLicense> _networkLicensesList;
        

        [ImportingConstructor]
        public SLSViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg)
        {
            // The collections are created up front so the Any* getters can read Count before any
            // licence message arrives.
            SubscriptionLicenses = new BindableCollection<ExpiringLicense>();
            FlattenedStandaloneProducts = new BindableCollection<FlattenedProductKeysExpDate>();
            NetworkLicenses = new BindableCollection<ExpiringLicense>();
            _wdwMgr = wdwMgr;
            evtAgg.Subscribe(this);
            _evtAgg = evtAgg;
        }



        public BindableCollection<ExpiringLicense> SubscriptionLicenses
        {
            get { return _subscriptionLicenses; }
            set
            {
                // Only replacing the whole collection raises these notifications, which is why
                // Handle(SLSLicenses) assigns new collections rather than refilling the existing
                // ones.
                if (_subscriptionLicenses == value) return;
                _subscriptionLicenses = value;
                NotifyOfPropertyChange(() => SubscriptionLicenses);
                NotifyOfPropertyChange(() => AnySubscriptions);
            }
        }


        public bool AnySubscriptions
        {
            // Stays false while logged out even when entries remain, so the view hides the list
            // without clearing it.
            get { return SubscriptionLicenses.Count > 0 && IsLoggedIn; }
        }


        public BindableCollection<FlattenedProductKeysExpDate> FlattenedStandaloneProducts
        {
            get { return _flattenedStandaloneProducts; }
            set
            {
                if (_flattenedStandaloneProducts == value) return;
                _flattenedStandaloneProducts = value;
                NotifyOfPropertyChange(() => FlattenedStandaloneProducts);
                NotifyOfPropertyChange(() => AnyStandalones);
            }
        }


        public bool AnyStandalones
        {
            get { return FlattenedStandaloneProducts.Count > 0 && IsLoggedIn; }
        }



        public BindableCollection<ExpiringLicense> NetworkLicenses
        {
            get { return _networkLicenses; }
            set
            {
                if (_networkLicenses == value) return;
                _networkLicenses = value;
                NotifyOfPropertyChange(() => NetworkLicenses);
                NotifyOfPropertyChange(() => AnyNetworks);
            }
        }


        public bool AnyNetworks
        {
            get { return NetworkLicenses.Count > 0 && IsLoggedIn; }
        }



        public void Renew()
        {
            clearStatusBar(loc("Renew"), "btnRenew");
            // Builds the renewal address from the selected company's Key and hands it to the shell
            // through Process.Start, which opens it in the default handler.
            var startStr = string.Format("https://secure.licensing.example/index/renew/{0}", _slsLicenses.SelectedCompany.Key);
            Process.Start(startStr);
        }


        public bool CanRenew
        {
            get
            {
                // Renew is enabled only when licences are loaded, the stored user is logged in,
                // and a company with a non-empty Key is selected.
                if (_slsLicenses == null) return false;
                if (_slsUser == null || !_slsUser.LoggedIn) return false;
                if (_slsLicenses.SelectedCompany == null) return false;
                return !string.IsNullOrEmpty(_slsLicenses.SelectedCompany.Key);
            }
        }



        public void Handle(SLSUser slsUser)
        {
            if (slsUser.LoggedIn) _slsUser = slsUser;
            else SubscriptionLicenses.Clear();
            // Set after the user is stored, so the CanRenew it raises sees the new user.
            IsLoggedIn = slsUser.LoggedIn;
        }


        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                if (_isLoggedIn == value) return;
                _isLoggedIn = value;
                NotifyOfPropertyChange(() => IsLoggedIn);
                NotifyOfPropertyChange(() => IsNotLoggedIn);
                NotifyOfPropertyChange(() => AnySubscriptions);
                NotifyOfPropertyChange(() => AnyStandalones);
                NotifyOfPropertyChange(() => AnyNetworks);
                NotifyOfPropertyChange(() => CanRenew);
            }
        }


        public bool IsNotLoggedIn { get { return !IsLoggedIn; } }





        public void Handle(SLSLicenses slsLicenses)
        {
            _slsLicenses = slsLicenses;

            // CanRenew is raised before the null checks, so a null message still disables Renew.
            NotifyOfPropertyChange(() => CanRenew);
            if (slsLicenses == null) return;
            // If FeaturesList is missing, the lists and collections keep whatever the previous
            // message produced.
            if (slsLicenses.FeaturesList == null) return;
            // Produces one entry per (feature, licence type) pair. Entries are ordered by product
            // display order, then by expiry date. Only the listed type's expirations are read, so a
            // licence of another type with no expiration (a perpetual standalone one) is skipped.
            _subscriptionLicenseList = slsLicenses.FeaturesList
                .SelectMany(
                    x => x.LicenseTypeList.Where(lt => lt.LicenseType == eSLSLicenseType.eExtSub),
                    (parent, child) => new ExpiringLicense(child.LicenseType, parent.ProductName, parent.ProductNameAbbrev2, child.Expiration.Value, child.TotalSeats))
                .Where(x => x.LicenseType == eSLSLicenseType.eExtSub)
                .OrderBy(x => Utility.DisplayOrder(x.ProductNameAbbrev2))
                .ThenBy(x => x.Expiration
                ).ToList();

            SubscriptionLicenses = new BindableCollection<ExpiringLicense>(_subscriptionLicenseList);

            buildStandaloneList(slsLicenses);

            // Built the same way as the subscription list, but for licences of type eNetwork.
            _networkLicensesList = slsLicenses.FeaturesList.SelectMany(
                    x => x.LicenseTypeList.Where(lt => lt.LicenseType == eSLSLicenseType.eNetwork),
                    (parent, child) => new ExpiringLicense(child.LicenseType, parent.ProductName, parent.ProductNameAbbrev2, child.Expiration.Value, child.TotalSeats))
                .Where(x => x.LicenseType == eSLSLicenseType.eNetwork)
                .OrderBy(x => Utility.DisplayOrder(x.ProductNameAbbrev2))
                .ThenBy(x => x.Expiration
                ).ToList();

            NetworkLicenses = new BindableCollection<ExpiringLicense>(_networkLicensesList);
        }











        /// <summary>
        /// Rebuilds both the nested per-product list and the flattened bindable list from scratch.
        /// It reads _pluggedInKeyIDstrs to set each key's IsPluggedIn flag, so it runs again
        /// whenever that set changes.
        /// </summary>
        void buildStandaloneList(SLSLicenses slsLicenses)
        {
            _standaloneProductsList = new List<StandaloneProduct>();
            var flattenedProductKeysExpDates = new List<FlattenedProductKeysExpDate>();
            var stdProds = slsLicenses.FeaturesList
                .Where(x => x.LicenseTypeList.Any(lt => lt.LicenseType == eSLSLicenseType.eStdAlone))
                .Select(x => new { x.ProductName, x.ProductNameAbbrev2, x.LicenseTypeList });
            foreach (var sp in stdProds)
            {
                // Keys with the same expiration share one entry. For example, three keys where two
                // expire on the same date produce two groups, in the order each date first
                // appears.
                var products = sp.LicenseTypeList
                    .Where(x => x.LicenseType == eSLSLicenseType.eStdAlone)
                    .GroupBy(x => x.Expiration, (key, g) => new { ExpDate = key, KeyIDs = g.Select(x => new KeyIDViewModel(x.KeyID)).ToList() } )
                    .ToList();
                var productKeysExpDates = new List<StandaloneLicenses>();
                for (int i = 0; i < products.Count; i++)
                {
                    var product = products[i];
                    foreach (var keyID in product.KeyIDs) keyID.IsPluggedIn = _pluggedInKeyIDstrs.Contains(keyID.KeyIDstr);
                    productKeysExpDates.Add(new StandaloneLicenses(product.ExpDate, product.KeyIDs));

                    // i is the group's position within its own product. A product with two expiry
                    // dates gives entries with i = 0 and i = 1, and the count starts again at 0
                    // for the next product.
                    var fpked = new FlattenedProductKeysExpDate(i, sp.ProductName, sp.ProductNameAbbrev2, product.ExpDate, product.KeyIDs);
                    flattenedProductKeysExpDates.Add(fpked);
                }

                _standaloneProductsList.Add(new StandaloneProduct(sp.ProductName, sp.ProductNameAbbrev2, productKeysExpDates));
            }

            // OrderBy is stable, so the expiry groups of one product keep their grouping order
            // after they are sorted by product display order.
            var ordered = flattenedProductKeysExpDates.OrderBy(x => Utility.DisplayOrder(x.ProductNameAbbrev2));
            FlattenedStandaloneProducts = new BindableCollection<FlattenedProductKeysExpDate>(ordered);
        }
        /// <summary>
        /// Key IDs as strings from the last USB key list. The list starts empty, so keys are shown
        /// as not plugged in until the first such response arrives.
        /// </summary>
        List<string> _pluggedInKeyIDstrs =  new List<string>();


        public void Handle(SentinelResponse resp)
        {
            if (resp.Rqst.RqstType != eSentinelRqst.USBgetKeys) return;
            
            // The whole list is replaced, so keys that have been removed lose their plugged-in
            // flag on the next rebuild.
            _pluggedInKeyIDstrs = resp.USBKeys.Select(x => x.KeyID.ToString()).ToList();

            // Without licences there is nothing to rebuild. The stored key IDs are applied when
            // Handle(SLSLicenses) builds the list.
            if (_slsLicenses == null) return;

            buildStandaloneList(_slsLicenses);
        }


        public void Handle(SLSdataRequest message)
        {
            // Fields that have not been loaded yet are sent as null. The standalone data is sent
            // as the nested per-product list, not the flattened collection.
            var response = new SLSdataResponse
            {
                SLSLicenses = _slsLicenses,
                SLSuser = _slsUser,
                SubscriptionLicenses = _subscriptionLicenseList,
                FlattenedStandaloneProducts = _standaloneProductsList,
                NetworkLicenses = _networkLicensesList
            };

            _evtAgg.BeginPublishOnUIThread(response);
        }



        public void NavigateToKeyManager(string keyIDstr)
        {
            _evtAgg.BeginPublishOnUIThread(ScreenControl.ToKeyManager(keyIDstr));
        }

    }
}
