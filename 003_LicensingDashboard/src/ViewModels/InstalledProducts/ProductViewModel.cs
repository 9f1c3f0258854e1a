using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using LicensingDashboard.Models.LicenseService;
using LicensingDashboard.Models.Product;
using LicensingDashboard.Models.Product.Identity;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.Models.UpdateService;
using LicensingDashboard.ViewModels.InstalledProducts.Dialogs;
using RMS_WrapperLib;
using SLSLib;
using ZalriVan.RegistryStore;

namespace LicensingDashboard.ViewModels.InstalledProducts
{
    /// <summary>
    /// One installed product (one row of the Installed Products screen) with its license-type rows,
    /// which it keeps up to date from the RMS, SLS, USB key and license service replies that
    /// InsProdsViewModel hands it.
    /// </summary>
    public class ProductViewModel : ViewModelBase
    {
        public ProductViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg, ProductIdentity ident, ZalriVan.Product p, ServerListRMS regRMS)
        {
            _wdwMgr = wdwMgr; _evtAgg = evtAgg; _regProduct = p; _regRMS = regRMS;
            ProdIdent = ident;
            _isVisible = true;
            _licenseTypes = new LicenseTypeList(wdwMgr, evtAgg, p.ProductLM ?? p.ProductCU, ident.SupportsMultipleLicenseTypes(VersionStr), ident.IsSubscriptionLicenseOnly);
        }

        /// <summary>
        /// The ES companion of an FL product: the FL registry product under its own identity, hidden
        /// until AuthAllVersions_DALDEVAN_Floor finds it authorised.
        /// </summary>
        public ProductViewModel(ProductViewModel parent, ProductIdentity ident)
            : this(parent._wdwMgr, parent._evtAgg, ident, parent._regProduct, parent._regRMS)
        {
            _isVisible = false;
        }

        public void FinishInit()
        {
            App.UpdateService.AddRequest(UpdateServiceRequest.GetUpdateInfoForProduct(ProdIdent));
            // The local service would relaunch the program elevated to answer this.
            if (App.Licensing is LicenseServiceRemote)
                App.Licensing.AddRequest(LicenseServiceRequest.Request_LicenseTypeInUse(AuthProductName));
        }

        #region ViewModel Properties
        public bool IsVisible {
            get { return _isVisible; }
            set { if (_isVisible == value) return; _isVisible = value; NotifyOfPropertyChange(()=>IsVisible); }
        }

        public ProductIdentity ProdIdent { get; }
        public string ProductAbbrev2 => ProdIdent.Abbrev2;
        public string DisplayProductName => ProdIdent.Name;
        public string AuthProductName => _regProduct.Name;
        public string VersionStr => _regProduct.Version;
        public string Version2Str => _regProduct.VersionMajorMinor;
        public string Version3Str => string.Join(".", VersionStr.Split('.').Take(3));
        public string ExePath => _regProduct.ProductLM?.ExePath ?? _regProduct.ProductCU?.ExePath;
        public IEnumerable<eLicenseTypeReg> RegistryLicenseTypes => _licenseTypes.RawRegLTs;
        public bool IsRunning => Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ExePath)).Length > 0;

        /// <summary>
        /// A new list on each read, so raising this refreshes the rows after the list changed.
        /// </summary>
        public List<LicenseTypeViewModel> LicenseTypeVMs => _licenseTypes.RegLTsAndDynKeys.ToList();

        public bool UpdateInfoObtained { get; private set; }
        public string UpdateVersionStr { get; private set; }
        #endregion

        public void SetLicenseTypeInUse(eLicenseTypeReg licType)
        {
            if (_licenseTypes.SetLicenseTypeInUse(licType)) NotifyOfPropertyChange(()=>LicenseTypeVMs);
        }

        public void SetRMSserversAndFeatures(List<ServerRMS> rmsServerList)
        {
            List<RMSFeature> features = rmsServerList.SelectMany(x => x.FeaturesAsIs).ToList();
            foreach (RMSFeature f in features) f.SetIfVersionIsAuthorized(Version2Str);

            LicenseTypeViewModel ltNetwork = _licenseTypes.RegLTsAndDynKeys.FirstOrDefault(x => x.LicType == eLicenseTypeReg.Network);
            if (ltNetwork == null) return;
            ltNetwork.UpdateProductVersionServersRMS(rmsServerList);
            ltNetwork.IsRMSconfigured = _regRMS.PreferredOrMostRecent_ServerList.Count > 0;
            List<RMSFeature> authorized = features.Where(x => x.VersionIsAuthorized).ToList();
            ltNetwork.AnyRMSlicensesForThisProductVersion = authorized.Count > 0;
            // Commuted licenses are the borrowed ones; TotalLicensesInUse counts the free pool only.
            ltNetwork.SetLicenseCounts(authorized.Sum(x => x.TotalLicenses), authorized.Sum(x => x.CommuterLicensesInUse), authorized.Sum(x => x.TotalLicensesInUse));
        }

        public void UpdateFromSLS(SLSFeature sFeature)
        {
            foreach (var entry in sFeature.LicenseTypeList) {
                eLicenseTypeReg ltReg = LicenseTypeList.SLStoReg(entry.LicenseType);
                LicenseTypeViewModel lt = _licenseTypes.RegLTsAndDynKeys.FirstOrDefault(x => x.LicType == ltReg);
                if (lt != null) lt.SLSlicenseState = eSLSlicenseState.ProductLicensed;
            }
        }

        /// <summary>
        /// Each key in the list carries at most this product's USBProduct (InsProdsViewModel).
        /// </summary>
        public void SetUSBKeyInfo(USBKeyList keyList)
        {
            _anyKeyPluggedIn = !keyList.IsEmpty;
            _licenseTypes.SetDynKeyLT(keyList);
            var keyVMs = new List<LicenseTypeKeyViewModel>();
            foreach (USBKey key in keyList) {
                USBProduct up = key.USBProducts.FirstOrDefault(x => x.ProductNameAbbrev2 == ProductAbbrev2);
                keyVMs.Add(new LicenseTypeKeyViewModel(key.KeyID, up?.ProductVersionStr2, up?.KeyAuthorizesInstalledProduct ?? false));
            }
            _licenseTypes.RegLTsAndDynKeys.FirstOrDefault(x => x.LicType == eLicenseTypeReg.Key)?.SetUSBKeys(keyVMs);
            NotifyOfPropertyChange(()=>LicenseTypeVMs);
        }

        public void SetUpdateInfo(UpdateServiceResponse resp)
        {
            UpdateInfoObtained = resp.IsSuccess; UpdateVersionStr = resp.UpdateVersionStr;
            NotifyOfPropertyChange(()=>UpdateInfoObtained); NotifyOfPropertyChange(()=>UpdateVersionStr);
        }

        /// <summary>
        /// The license service changed this product's license types in the registry.
        /// </summary>
        public void RegistryUpdated(List<eLicenseTypeReg> licTypeList)
        {
            _licenseTypes.RegistryUpdated(_anyKeyPluggedIn, licTypeList);
            NotifyOfPropertyChange(()=>LicenseTypeVMs);
        }

        #region Configure license type
        public bool CanConfigure => ProdIdent.CanChangeLicenseType;

        /// <summary>
        /// Lets the user pick the license type, or up to three in order, and sends the change to the
        /// license service; its OK response comes back through RegistryUpdated.
        /// </summary>
        public void Configure()
        {
            clearStatusBar(loc(), "btnConfigure " + AuthProductName + " " + VersionStr);
            bool isMultiple = ProdIdent.SupportsMultipleLicenseTypes(VersionStr);
            var dlgVM = new ConfigureLicenseTypeViewModel(DisplayProductName + " " + VersionStr, isMultiple, _licenseTypes.RawRegLTs);
            _evtAgg.BeginPublishOnUIThread(ScreenControl.ForOtherDialog());
            _wdwMgr.ShowDialog(dlgVM);
            _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());
            if (!dlgVM.Chosen) return;

            if (isMultiple) {
                var ltList = new List<eLicenseTypeReg> { dlgVM.LicenseType1, dlgVM.LicenseType2, dlgVM.LicenseType3 };
                App.Licensing.AddRequest(new LicenseServiceRequest(AuthProductName, ltList.Where(x => x != eLicenseTypeReg.None).ToList()), loc());
            }
            else App.Licensing.AddRequest(new LicenseServiceRequest(AuthProductName, dlgVM.LicenseType1), loc());
        }
        #endregion

        private readonly IWindowManager _wdwMgr;
        private readonly IEventAggregator _evtAgg;
        private readonly ZalriVan.Product _regProduct;
        private readonly ServerListRMS _regRMS;
        private readonly LicenseTypeList _licenseTypes;
        private bool _isVisible;
        private bool _anyKeyPluggedIn;
    }
}
