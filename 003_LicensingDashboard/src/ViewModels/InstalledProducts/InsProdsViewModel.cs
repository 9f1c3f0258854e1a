/*
 * Builds the list of installed product view models once, in the constructor, and then keeps each
 * product's licensing state current as results arrive through the event aggregator and the RMS
 * server list. Each source follows the same path: RMS server features, SLS login and licenses, USB
 * keys, license-service replies and update info are matched to products by their two-letter
 * abbreviation or product name and pushed into each ProductViewModel. The FL and FL ES results are
 * also collected and handed to the shared _auth_DALDEVAN_es_fl object, which sees both halves of
 * the pair. _rmsServerFeatures is the local mirror of the preferred RMS servers that both RMS
 * handlers edit before calling handleRMS.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using LicensingDashboard.Models.LicenseService;
using LicensingDashboard.Models.Product.Auth;
using LicensingDashboard.Models.Product.Identity;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.Models.UpdateService;
using LicensingDashboard.ViewModels.Helpers;
using PropertyChanged;
using ZalriVan;
using RMS_WrapperLib.Helpers;
using SLSLib;
using static ClientProgramKeyLib.PKEY_Wrapper;

namespace LicensingDashboard.ViewModels.InstalledProducts
{
    [AddINotifyPropertyChangedInterface]
    public class InsProdsViewModel : ViewModelBase, 
        IHandle<InstalledProductListRequest>, IHandle<LicenseServiceResponse>,
        IHandle<SentinelResponse>, IHandle<SLSUser>, IHandle<SLSLicenses>, IHandle<UpdateServiceResponse>
    {
        /// <summary>
        /// Subscribing registers every IHandle implementation on this class. Products are skipped
        /// if their name contains "Demo" (a case-sensitive match), if they are not installed, or if
        /// they have no registry identity.
        /// </summary>
        public InsProdsViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg, ProductView pv, ServerListRMS regRMS)
        {
            _evtAgg = evtAgg; _regRMS = regRMS;
            evtAgg.Subscribe(this); // IHandle
            ProductList = new BindableCollection<ProductViewModel>();

            _regRMS.ServerFeaturesRetrieved += rmsServerFeaturesRetrieved;
            _regRMS.UpdatedFromRegistry += rmsServersUpdatedInRegistry;

            var productList = new List<ProductViewModel>();
            foreach (Product p in pv.ProductsList) {
                if (p.Name.Contains("Demo")) continue;
                if (!p.IsInstalled) continue;
                if (!p.HasProductLM && !p.HasProductCU) continue;
                // need to have one or the other to determine versions
                ProductIdentity ident = AllProducts.GetProductFromRegistryName(p.Name);
                if (ident == null) continue;
                var prodVM = new ProductViewModel(wdwMgr, evtAgg, ident, p, regRMS);

                // An FL product also gets an "ES" companion view model built from it; both are
                // registered with _auth_DALDEVAN_es_fl so authorization can be worked out across the
                // pair.
                if (ident.IsProductAbbrev2("FL")) {
                    var prodVMes = new ProductViewModel(prodVM, AllProducts.GetProductFromName("DALDEVANFloor ES"));
                    productList.Add(prodVMes);
                    _auth_DALDEVAN_es_fl.AddVMs(prodVM, prodVMes);
                } 
                productList.Add(prodVM);
            }

            // Sorts by DisplayOrder of the abbreviation, then by version in descending order under
            // _versionComparer. The ES companion is added before its FL source, but this sort
            // decides the final order.
            ProductList.AddRange(productList.OrderBy(x=> x.ProductAbbrev2.DisplayOrder()).ThenByDescending(x => x.Version3Str.ToVersion(), _versionComparer));
        }
        // product list now built in constructor...
        public void FinishInit()
        {
            foreach (ProductViewModel p in ProductList) p.FinishInit();
        }

        #region ViewModel Properties
        public BindableCollection<ProductViewModel> ProductList {
            get { return _productList; }
            set { _productList = value; NotifyOfPropertyChange(()=>ProductList); }
        }
        private BindableCollection<ProductViewModel> _productList;
        #endregion

        /// <summary>
        /// Syncs _rmsServerFeatures with the registry's preferred names, ignoring case through
        /// ToUpper. For example, if the mirror holds A and B and the preferred names are a and c,
        /// then B is removed and C is added. handleRMS then runs with A and C before C's features
        /// have been retrieved.
        /// </summary>
        private void rmsServersUpdatedInRegistry()
        {
            //Remove them first, so we don't add something again or updates. 
            var forRemoval = _rmsServerFeatures.Select(x => x.ServerNameUC).Except(_regRMS.PreferredServerNames.Select(x=> x.ToUpper())).ToList();
            foreach (string serverNameUC in forRemoval) {
                ServerRMS w = _rmsServerFeatures.First(x => x.ServerNameUC == serverNameUC);
                _rmsServerFeatures.Remove(w); // Removed in Reg
            }

            var forAdd = _regRMS.PreferredServerNames.Select(x=> x.ToUpper()).Except(_rmsServerFeatures.Select(x => x.ServerNameUC)).ToList();
            foreach (string serverNameUC in forAdd) {
                // First throws unless every newly preferred name is in
                // PreferredOrMostRecent_ServerList.
                ServerRMS w = _regRMS.PreferredOrMostRecent_ServerList.First(x => x.ServerNameUC == serverNameUC);
                _rmsServerFeatures.Add(w);
                // Not awaited; the features come back later through rmsServerFeaturesRetrieved.
                w.GetFeaturesAsync();
            }
            handleRMS();
        }
        /// <summary>
        /// Replaces any entry with the same uppercased name with server.Clone(), so each name
        /// appears at most once in the mirror, and then redistributes to products.
        /// </summary>
        private void rmsServerFeaturesRetrieved(ServerRMS server)
        {
            // 1) Remove whatever exists
            // 2) Add the server
            // 3) Assuming this added what we needed, continue
            ServerRMS existing = _rmsServerFeatures.FirstOrDefault(x => x.ServerName.ToUpper() == server.ServerNameUC);
            if (existing != null) _rmsServerFeatures.Remove(existing);
            ServerRMS newServer = server.Clone() ;
            _rmsServerFeatures.Add(newServer);
            handleRMS();            
        }

        /// <summary>
        /// Comparer used only for the descending version sort in the constructor.
        /// </summary>
        private readonly CompareVersion _versionComparer = new CompareVersion();
        /// <summary>
        /// Gives each product its own per-abbreviation clones of every mirrored server, which
        /// avoids sharing ServerRMS instances between products. It gathers the clones for the FL
        /// and FL ES products, then passes both lists to the pair's authorization object.
        /// </summary>
        private void handleRMS()
        {
            var productRMS_es = new List<ServerRMS>();
            var productRMS_fl = new List<ServerRMS>();
            // Now we need to update the UI for each product

            foreach (ProductViewModel pvm in _productList) {
                var rmsServerList = new List<ServerRMS>();
                foreach (ServerRMS original in _rmsServerFeatures) {
                    ServerRMS x = original.Clone(pvm.ProductAbbrev2);
                    rmsServerList.Add(x);
                }

                pvm.SetRMSserversAndFeatures(rmsServerList);
                switch (pvm.ProdIdent.ProductFamily) {
                    case eProductFamily.DALDEVANFloor: {
                            if (pvm.ProdIdent.Is_DALDEVAN_FL) productRMS_fl.AddRange(rmsServerList);
                            else if (pvm.ProdIdent.Is_DALDEVAN_FL_ES) productRMS_es.AddRange(rmsServerList);
                            break; }
                }
            }

            _auth_DALDEVAN_es_fl.RMSupdate(productRMS_es, productRMS_fl);
        }

        #region SLS
        /// <summary>
        /// The setter raises change notifications for both this property and its negation, since
        /// IsNotLoggedIntoSLS has no field of its own.
        /// </summary>
        public bool IsLoggedIntoSLS {
            get { return _isLoggedIntoSLS; }
            set {
                if (_isLoggedIntoSLS == value) return;
                _isLoggedIntoSLS = value; NotifyOfPropertyChange(()=>IsLoggedIntoSLS); NotifyOfPropertyChange(()=>IsNotLoggedIntoSLS);
            }
        }
        public bool IsNotLoggedIntoSLS { get { return !IsLoggedIntoSLS;} }

        /// <summary>
        /// On logout, the pair's SLS state is cleared before the flag changes.
        /// </summary>
        public void Handle(SLSUser slsUser)
        {
            if (!slsUser.LoggedIn) {
                _auth_DALDEVAN_es_fl.SLSLogOut();
            }
            IsLoggedIntoSLS = slsUser.LoggedIn;
        }
        /// <summary>
        /// Each product gets the first feature whose abbreviation matches its own, and products
        /// without one are skipped. If the FL or ES feature is missing, null is passed for it to
        /// SLSUpdate.
        /// </summary>
        public void Handle(SLSLicenses slsLicenses)
        {
            if (slsLicenses == null) return; if (slsLicenses.FeaturesList == null) return;
            SLSFeature flES = null, flFL = null;
            foreach (ProductViewModel prod in _productList) {
                SLSFeature sFeature = slsLicenses.FeaturesList.FirstOrDefault(x => x.ProductNameAbbrev2 == prod.ProductAbbrev2); if (sFeature == null) continue;
                prod.UpdateFromSLS(sFeature); 

                switch (prod.ProdIdent.ProductFamily) {
                    case eProductFamily.DALDEVANFloor: {
                        if (prod.ProdIdent.Is_DALDEVAN_FL)     flFL = sFeature;
                        else if (prod.ProdIdent.Is_DALDEVAN_FL_ES)  flES = sFeature;
                        break; }
                }   
            }
            _auth_DALDEVAN_es_fl.SLSUpdate(flES, flFL);
        }
        #endregion

        #region USB keys
        /// <summary>
        /// Only USBgetKeys replies are handled, and they are reduced to standalone keys and
        /// installed products. Every product receives one entry per remaining key: a key-only copy
        /// that holds at most the single matching product entry, marked against the product's
        /// VersionStr. A key without that product still appears, with an empty product list.
        /// </summary>
        public void Handle(SentinelResponse resp)
        {
            if (resp.Rqst.RqstType != eSentinelRqst.USBgetKeys) return;
            USBKeyList filtKeyList = resp.USBKeys.Clone();
            filtKeyList.FilterKeys(PROT_TYPE.Standalone);
            filtKeyList.FilterProducts(PROT_STS.Installed);

            var rmsServerList_es = new List<USBKey>();
            var rmsServerList_fl = new List<USBKey>();
            foreach (ProductViewModel prod in _productList) {
                var keysForProd = new USBKeyList();

                foreach (USBKey key in filtKeyList) {
                    USBProduct kProd1 = key.USBProducts.FirstOrDefault(x => x.ProductNameAbbrev2 == prod.ProductAbbrev2);
                    USBKey newKeyInfo = key.CloneKeyOnly();
                    if (kProd1 != null) {
                        USBProduct kProd2 = kProd1.Clone();
                        kProd2.SetKeyAuthorizesInstalledProduct(prod.VersionStr);
                        newKeyInfo.USBProducts.Add(kProd2);
                    }
                    keysForProd.Add(newKeyInfo);

                    switch (prod.ProdIdent.ProductFamily) {
                        case eProductFamily.DALDEVANFloor: {
                            if (prod.ProdIdent.Is_DALDEVAN_FL) rmsServerList_fl.Add(newKeyInfo);
                            else if (prod.ProdIdent.Is_DALDEVAN_FL_ES) rmsServerList_es.Add(newKeyInfo);
                            break; }
                    }
                }
                prod.SetUSBKeyInfo(keysForProd);
            }
            _auth_DALDEVAN_es_fl.USBKeyUpdate(rmsServerList_es, rmsServerList_fl);
        }
        #endregion

        /// <summary>
        /// Failed replies are ignored. For GetLicenseTypeInUse, a product that is not running is
        /// set to None even if it matched the request, because that check runs second.
        /// </summary>
        public void Handle(LicenseServiceResponse licResp)
        {
            if (!licResp.IsOK) return;
            switch (licResp.Rqst.RqstType) {
                case eLicenseRqst.GetLicenseTypeInUse: { 
                    foreach (ProductViewModel p in ProductList) {
                        if (p.AuthProductName == licResp.Rqst.ProductName) p.SetLicenseTypeInUse(licResp.LicenseType);
                        if (!p.IsRunning) p.SetLicenseTypeInUse(RegistryStore.eLicenseTypeReg.None);
                    }
                    break; }
                case eLicenseRqst.UpdateLicenseType:
                case eLicenseRqst.UpdateLicenseTypeList: {
                    // Both request kinds carry the new types in LicTypeList.
                    foreach (ProductViewModel p in ProductList) {
                        if (p.AuthProductName == licResp.Rqst.ProductName) p.RegistryUpdated(licResp.Rqst.LicTypeList);
                    }
                    break; }
            }
        }

        /// <summary>
        /// A failure is logged, but the response is still passed to every product with a matching
        /// abbreviation, so products also receive unsuccessful results.
        /// </summary>
        public void Handle(UpdateServiceResponse resp)
        {
            if (!resp.IsSuccess) {
                string s1 = $"Unable to obtain product update info for product {resp.RequestorProduct.Name}";
                if (resp.Excp == null) App.Trace.Err(s1); else App.Trace.Excp(resp.Excp, s1);
            }
            foreach (ProductViewModel prod in ProductList) {
                if (resp.RequestorProduct.Abbrev2 != prod.ProdIdent.Abbrev2) continue;
                prod.SetUpdateInfo(resp);
            }
        }
        /// <summary>
        /// Replies with a snapshot copy of the list, published asynchronously on the UI thread.
        /// </summary>
        public void Handle(InstalledProductListRequest rqst)
        {
            var resp = new InstalledProductListResponse();
            resp.ProductList = ProductList.ToList();
            _evtAgg.BeginPublishOnUIThread(resp);
        }

        private readonly IEventAggregator _evtAgg;
        private readonly ServerListRMS _regRMS;
        private bool _isLoggedIntoSLS;
        /// <summary>
        /// Holds the cross-version authorization state shared by the FL and FL ES view models that
        /// the constructor registered.
        /// </summary>
        private readonly AuthAllVersions_DALDEVAN_Floor _auth_DALDEVAN_es_fl = new AuthAllVersions_DALDEVAN_Floor();
        /// <summary>
        /// The RMS servers currently known for this list, at most one per uppercased name.
        /// </summary>
        private readonly List<ServerRMS> _rmsServerFeatures = new List<ServerRMS>();
    }
}
