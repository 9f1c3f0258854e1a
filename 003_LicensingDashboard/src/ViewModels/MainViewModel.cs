/*
 * Shell view model for the main window. It builds the five screen view models, keeps exactly one
 * of them selected, and handles user, licence, log and screen-control messages from the event
 * aggregator. Construction shares one RMS server list between the installed-products and RMS
 * screens, queues a USB key scan and starts a one-shot timer. About a second later that timer logs
 * in or loads licence data, forwards any registry update response and acts on App.GoToFunction.
 * Busy counts from the licensing and Sentinel services are posted to the UI thread to drive the
 * status bar, and screen requests set an adorner that is pushed to the MainView held in _theView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using LicensingDashboard.Models;
using LicensingDashboard.Models.Log;
using LicensingDashboard.Models.LicenseService;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.ViewModels.InstalledProducts;
using LicensingDashboard.ViewModels.Key;
using LicensingDashboard.ViewModels.Misc;
using LicensingDashboard.ViewModels.RMS;
using LicensingDashboard.ViewModels.SLS;
using LicensingDashboard.ViewModels.SLS.Login;
using LicensingDashboard.ViewModels.Tools;
using LicensingDashboard.Views;
using LicensingDashboard.Views.Helpers;
using ZalriVan;
using SLSLib;
using System.Windows;
using System.Windows.Threading;
using LicensingDashboard.ViewModels.Helpers;

namespace LicensingDashboard.ViewModels
    {
    /// <summary>
    /// Exported to MEF under its own type. The importing constructor receives the window manager
    /// and event aggregator, and after Subscribe each published message of the four handled types
    /// reaches the matching Handle method.
    /// </summary>
    [Export(typeof(MainViewModel))]
    public class MainViewModel :
        ViewModelBase,
        IHandle<SLSUser>,
        IHandle<SLSLicenses>,
        IHandle<LogMessage>,
        IHandle<ScreenControl>
        {
        /// <summary>
        /// _vmArray and _vmNameArray both have this length and share indexes: 0 installed products,
        /// 1 key, 2 RMS, 3 SLS, 4 tools.
        /// </summary>
        private const int _maxVMs = 5;

        /// <summary>
        /// Indexes into _vmArray used by screen requests to jump to the key and RMS screens. They
        /// must match the order assigned in the constructor.
        /// </summary>
        private const int _keyVMindex = 1;
        private const int _rmsVMindex = 2;

        private readonly ViewModelBase[] _vmArray = new ViewModelBase[_maxVMs];
        /// <summary>
        /// Names in the same order as _vmArray; the chosen one is passed to clearStatusBar when a
        /// screen is selected.
        /// </summary>
        private readonly string[] _vmNameArray = new string[_maxVMs] { "InsProds", "Key", "RMS", "SLS", "Tools" };

        private readonly IEventAggregator _evtAgg;
        private readonly IWindowManager _wdwMgr;
        /// <summary>
        /// One server list is shared by the installed-products and RMS screens, so both work on the
        /// same RMS servers and their feature results.
        /// </summary>
        private readonly ServerListRMS _regRMS;
        private readonly LogViewModel _logVM;
        /// <summary>
        /// Used to post the busy-count callbacks to the UI thread.
        /// </summary>
        private readonly DispatcherHelper _dh = new DispatcherHelper();


        /// <summary>
        /// Kept in a field so ViewClosing can disable the startup timer if it has not fired yet.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Consumed by the first timer tick, so login or licence loading is attempted only once.
        /// </summary>
        private bool _initialLoginRequested = true;

        [ImportingConstructor]
        public MainViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg)
            {
            _evtAgg = evtAgg;
            _wdwMgr = wdwMgr;

            // The log window opens beside the main window and collects messages from now on.
            _logVM = new LogViewModel();
            _wdwMgr.ShowWindow(_logVM);

            // From here on, published SLSUser, SLSLicenses, LogMessage and ScreenControl messages
            // are delivered to this instance.
            evtAgg.Subscribe(this);

            // The same ProductView instance is handed to the RMS server list and to the
            // installed-products screen.
            ProductView regProds = new ProductView();
            _regRMS = new ServerListRMS(evtAgg, regProds);

            KeyVM = new KeyViewModel(wdwMgr, evtAgg);

            InstalledProductsVM = new InsProdsViewModel(wdwMgr, evtAgg, regProds, _regRMS);
            RMSserversVM = new RMSserversViewModel(evtAgg, wdwMgr, _regRMS);
            SubscriptionsVM = new SLSViewModel(wdwMgr, evtAgg);
            ToolsVM = new ToolsViewModel(wdwMgr, evtAgg);

            // This order defines the indexes used by SelectViewModelIndex, _vmNameArray,
            // _keyVMindex and _rmsVMindex.
            _vmArray[0] = InstalledProductsVM;
            _vmArray[1] = KeyVM;
            _vmArray[2] = RMSserversVM;
            _vmArray[3] = SubscriptionsVM;
            _vmArray[4] = ToolsVM;

            // Selects the installed-products screen first. RMSserversVM must already be assigned,
            // because SelectViewModelIndex reads its IsSelected.
            SelectViewModelIndex(0);

            // Each new count is posted with BeginInvokeOnUiThread, so the setters and their change
            // notifications for the bound status bar run on the UI thread.
            App.Licensing.LicensingBusyCount += busyCount => _dh.BeginInvokeOnUiThread(() => setLicensingBusyCount(busyCount));
            App.Sentinel.SentinelBusyCount += busyCount => _dh.BeginInvokeOnUiThread(() => setSentinelBusyCount(busyCount));

            _initialLoginRequested = true;

            // The screen starts with the dark adorner until a later screen request changes it,
            // such as None after the login dialog closes or licence data has loaded.
            DesiredAdorner = eDesiredAdorner.Dark;

            // Queues a USB key scan on the Sentinel service. The second argument is the caller
            // location built by loc.
            App.Sentinel.AddRequest(SentinelRequest.GetUSBKeys(), loc(".ctor", 82));
            // The last-used RMS server is asked for its licences once, for the Network rows.
            _regRMS.EnqGetMostRecentUsedServerFeatures();

            InstalledProductsVM.FinishInit();

            // Started last, so the first tick, which runs on this dispatcher, cannot run before
            // construction has finished.
            startUpdateTimer();

            }

        #region Menu Buttons And VM Selection

        /// <summary>
        /// Marks only the view model at btnID as selected. btnID must be 0 to 4, or the name lookup
        /// throws IndexOutOfRangeException. If the RMS screen is current, BeforeLeavingScreen runs
        /// first, even when btnID selects RMS again.
        /// </summary>
        public void SelectViewModelIndex(int btnID)
            {
            clearStatusBar(loc("SelectViewModelIndex", 115), _vmNameArray[btnID]);
            if (RMSserversVM.IsSelected) RMSserversVM.BeforeLeavingScreen();
            for (int i = 0; i < _vmArray.Length; i++)
                {
                _vmArray[i].IsSelected = (i == btnID);
                }
            }

        #endregion

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string BuildStr { get { return string.Empty; } }

        /// <summary>
        /// Shutdown order: disable the startup timer so it cannot tick during shutdown, let the RMS
        /// screen run its leave step, ask the three App services to stop, then close the log
        /// window.
        /// </summary>
        public void ViewClosing()
            {
            if (_timer != null) _timer.IsEnabled = false;

            if (RMSserversVM.IsSelected) RMSserversVM.BeforeLeavingScreen();

            App.Licensing.RequestStop();
            App.Sentinel.RequestStop();
            App.UpdateService.RequestStop();

            if (_logVM != null)
                {
                _logVM.Close();
                }
            }

        #region Timer
        /// <summary>
        /// The timer fires once. The tick disables it at its start, so this runs about a second after
        /// startup.
        /// </summary>
        private void startUpdateTimer()
            {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            // Async lambda on a DispatcherTimer, so the whole handler runs on the UI thread,
            // including the code after the await.
            _timer.Tick += async (s, e) =>
            {
                // Stopped before the await below, so no second tick repeats the registry response
                // and the go-to function while licence data loads.
                _timer.IsEnabled = false;
                // First tick only. With no user, the login dialog is shown. With a user already
                // set, that user's licences for the selected company are loaded, and both the user
                // and the licences are published so the Handle methods update the shell.
                if (_initialLoginRequested)
                    {
                    _initialLoginRequested = false;

                    if (App.SlsUser == null)
                        LogInOut();
                    else
                        {
                        SLSLicenses theSlsLic = new SLSLicenses();
                        await theSlsLic.GetLicenseDataAsync(App.SlsUser, App.SlsSelectedCompanyKey);
                        // Clears the adorner once the licence data has been loaded.
                        doSreenControl(eScreenControlRequest.None);

                        _evtAgg.BeginPublishOnUIThread(App.SlsUser);
                        _evtAgg.BeginPublishOnUIThread(theSlsLic);
                        }
                    }

                // A pending registry update response, if there is one, is forwarded to
                // subscribers. For an RMS server list update, the shell also switches to the RMS
                // screen and the server list raises its registry-updated notice.
                LicenseServiceResponse lsr = App.GetUpdateRegistryResponse();
                if (lsr != null)
                    {
                    _evtAgg.BeginPublishOnUIThread(lsr);
                    if (lsr.Rqst.RqstType == eLicenseRqst.UpdateRMSserverList)
                        {
                        _evtAgg.BeginPublishOnUIThread(ScreenControl.ToRMS());
                        List<ServerRMS> l = _regRMS.AllServers.Where(x => x.FeaturesObtained).ToList();
                        _regRMS.RaiseRegistryUpdated();
                        }
                    }

                // App.GoToFunction chooses a startup action: a status bar hint for changing the
                // licence type, or a jump to the RMS screen for the server browser. Any other
                // value does nothing.
                eGoToFunctionID gtf = App.GoToFunction;
                switch (gtf)
                    {
                    case eGoToFunctionID.ChangeLicenseType:
                        this.StatusText = "Click \'Configure\' for your product, in the list above, to Change its License Type";
                        break;

                    case eGoToFunctionID.ServerBrowser:
                        _evtAgg.BeginPublishOnUIThread(ScreenControl.ToRMS());
                        break;

                    default:
                        break;
                    }

                _timer.IsEnabled = false;
            };
            _timer.IsEnabled = true;
            }
        #endregion

        #region VM Properties
        /// <summary>
        /// Each view model property raises change notification only when the reference actually
        /// changes.
        /// </summary>
        public InsProdsViewModel InstalledProductsVM
            {
            get { return _installedProductsVM; }
            set
                {
                if (_installedProductsVM != value)
                    {
                    _installedProductsVM = value;
                    NotifyOfPropertyChange(() => InstalledProductsVM);
                    }
                }
            }
        private InsProdsViewModel _installedProductsVM;


        public KeyViewModel KeyVM
            {
            get { return _keyViewModel; }
            set
                {
                if (_keyViewModel != value)
                    {
                    _keyViewModel = value;
                    NotifyOfPropertyChange(() => KeyVM);
                    }
                }
            }
        private KeyViewModel _keyViewModel;


        public RMSserversViewModel RMSserversVM
            {
            get { return _rmsVM; }
            set
                {
                if (_rmsVM != value)
                    {
                    _rmsVM = value;
                    NotifyOfPropertyChange(() => RMSserversVM);
                    }
                }
            }
        private RMSserversViewModel _rmsVM;


        public SLSViewModel SubscriptionsVM
            {
            get { return _subscriptionsVM; }
            set
                {
                if (_subscriptionsVM != value)
                    {
                    _subscriptionsVM = value;
                    NotifyOfPropertyChange(() => SubscriptionsVM);
                    }
                }
            }
        private SLSViewModel _subscriptionsVM;


        public ToolsViewModel ToolsVM
            {
            get { return _toolsVM; }
            set
                {
                if (_toolsVM != value)
                    {
                    _toolsVM = value;
                    NotifyOfPropertyChange(() => ToolsVM);
                    }
                }
            }
        private ToolsViewModel _toolsVM;

        #endregion

        #region Sub VMs

        #region CrxLicMgr
        /// <summary>
        /// Toggles the login state. Logging in shows the modal login dialog under the LoginDialog
        /// adorner and then clears the adorner. Only when the dialog returns a user are that user
        /// and its licences published, even if the licences are null. Logging out relies on
        /// IsLoggedIn, which becomes true only after Handle(SLSUser) has stored a logged-in user in
        /// App.SlsUser; that same object is then republished so Handle(SLSUser) reads its new
        /// state.
        /// </summary>
        public void LogInOut()
            {
            App.TraceLog(loc("LogInOut", 357), string.Format("btnLoginOut, currently logged in={0}", !NotLoggedIn));

            if (NotLoggedIn)
                {
                // Log in
                doSreenControl(eScreenControlRequest.LoginDialog);
                    {
                    SLSLoginViewModel theVM = new SLSLoginViewModel(_wdwMgr);
                    _wdwMgr.ShowDialog(theVM, null, null);
                    doSreenControl(eScreenControlRequest.None);
                    if (theVM.LoggedInUser != null)
                        {
                        _evtAgg.BeginPublishOnUIThread(theVM.LoggedInUser);
                        _evtAgg.BeginPublishOnUIThread(theVM.LoggedInLicenses); // the way I wrote the login code, it could return a null, which is valid. but still want this message sent...
                        }
                    }
                }
            else
                {
                // Log out
                App.SlsUser.LogOut();
                _evtAgg.BeginPublishOnUIThread(App.SlsUser);
                }
            }

        /// <summary>
        /// Opens the company picker on the current App.SlsLicenses as a modal dialog. Afterwards
        /// the licences are republished only if a company is selected, so Handle(SLSLicenses)
        /// refreshes CompanyName.
        /// </summary>
        public void SwitchCompanies()
            {
            clearStatusBar(loc("SwitchCompanies", 378), "btnSwitchCompanies");

            doSreenControl(eScreenControlRequest.LoginDialog);
                {
                SLSCompaniesViewModel theVM = new SLSCompaniesViewModel(App.SlsLicenses);
                _wdwMgr.ShowDialog(theVM, null, null);
                doSreenControl(eScreenControlRequest.None);

                if (App.SlsLicenses.SelectedCompany != null)
                    {
                    _evtAgg.BeginPublishOnUIThread(App.SlsLicenses);
                    }
                }
            }
        #endregion

        #region handles
        /// <summary>
        /// Caliburn guard for SwitchCompanies. It needs a logged-in user and a company list with at
        /// least two entries, so a single company gives false. The change notice is raised by
        /// Handle(SLSLicenses) and by the IsLoggedIn setter.
        /// </summary>
        public bool CanSwitchCompanies
            {
            get
                {
                return
                    App.SlsUser != null &&
                    App.SlsLicenses != null &&
                    App.SlsLicenses.CompanyList != null &&
                    App.SlsUser.LoggedIn &&
                    App.SlsLicenses.CompanyList.Count > 1;
                }
            }

        /// <summary>
        /// Stores the published user as App.SlsUser and mirrors its state. On logout both the user
        /// ID and the company name are cleared. slsUser must not be null, because LoggedIn is read
        /// unchecked.
        /// </summary>
        public void Handle(SLSUser slsUser)
            {
            App.SlsUser = slsUser;

            IsLoggedIn = slsUser.LoggedIn;

            if (slsUser.LoggedIn)
                {
                LoggedInID = slsUser.Username;
                App.TraceLog(loc("Handle", 412), "User " + slsUser.Username + " logged in");
                }
            else
                {
                LoggedInID = string.Empty;
                CompanyName = string.Empty;
                App.TraceLog(loc("Handle", 418), "User logged out");
                }
            }
        #endregion

        public string LoggedInID
            {
            get { return _loggedInID; }
            set
                {
                if (_loggedInID != value)
                    {
                    _loggedInID = value;
                    NotifyOfPropertyChange(() => LoggedInID);
                    }
                }
            }
        private string _loggedInID;

        /// <summary>
        /// Stores the licences in App even when they are null. CompanyName comes from the selected
        /// company and is null when there is no company. CanSwitchCompanies is re-raised because it
        /// reads App.SlsLicenses.
        /// </summary>
        public void Handle(SLSLicenses slsLicenses)
            {
            App.SlsLicenses = slsLicenses;

            if (slsLicenses == null)
                CompanyName = null;
            else
                {
                if (slsLicenses.SelectedCompany == null)
                    CompanyName = null;
                else
                    {
                    CompanyName = slsLicenses.SelectedCompany.Name;
                    App.TraceLog(loc("Handle", 445), "Selected Company=" + CompanyName);
                    }
                }

            NotifyOfPropertyChange(() => CanSwitchCompanies);
            }

        public string CompanyName
            {
            get { return _companyName; }
            set
                {
                if (_companyName != value)
                    {
                    _companyName = value;
                    NotifyOfPropertyChange(() => CompanyName);
                    }
                }
            }
        private string _companyName;

        /// <summary>
        /// The setter also raises NotLoggedIn and CanSwitchCompanies, since both depend on this
        /// value.
        /// </summary>
        public bool IsLoggedIn
            {
            get
                {
                return _isLoggedIn;
                }
            set
                {
                if (_isLoggedIn != value)
                    {
                    _isLoggedIn = value;
                    NotifyOfPropertyChange(() => IsLoggedIn);
                    NotifyOfPropertyChange(() => NotLoggedIn);
                    NotifyOfPropertyChange(() => CanSwitchCompanies);
                    }
                }
            }
        private bool _isLoggedIn = false;

        public bool NotLoggedIn { get { return !IsLoggedIn; } }

        #endregion

        #region Status Bar
        /// <summary>
        /// Reached through the dispatcher from the Sentinel busy-count event wired in the
        /// constructor.
        /// </summary>
        private void setSentinelBusyCount(int busyCount)
            {
            SentinelBusyCount = busyCount;
            }

        /// <summary>
        /// IsSentinelBusy is true for any count above zero. Each change re-raises it together with
        /// IsStatusBarBusy.
        /// </summary>
        public int SentinelBusyCount
            {
            get { return _sentinelBusyCount; }
            set
                {
                if (_sentinelBusyCount != value)
                    {
                    _sentinelBusyCount = value;
                    NotifyOfPropertyChange(() => SentinelBusyCount);
                    NotifyOfPropertyChange(() => IsSentinelBusy);
                    NotifyOfPropertyChange(() => IsStatusBarBusy);
                    }
                }
            }
        private int _sentinelBusyCount;


        public bool IsSentinelBusy { get { return _sentinelBusyCount > 0; } }

        private void setLicensingBusyCount(int busyCount)
            {
            LicensingBusyCount = busyCount;
            }

        /// <summary>
        /// Same pattern as SentinelBusyCount, fed from the licensing service's busy-count event.
        /// </summary>
        public int LicensingBusyCount
            {
            get { return _licensingBusyCount; }
            set
                {
                if (_licensingBusyCount != value)
                    {
                    _licensingBusyCount = value;
                    NotifyOfPropertyChange(() => LicensingBusyCount);
                    NotifyOfPropertyChange(() => IsLicensingBusy);
                    NotifyOfPropertyChange(() => IsStatusBarBusy);
                    }
                }
            }
        private int _licensingBusyCount;

        public bool IsLicensingBusy { get { return _licensingBusyCount > 0; } }


        /// <summary>
        /// Non-empty text also makes IsStatusBarBusy true, so setting the text re-raises it.
        /// </summary>
        public string StatusText
            {
            get { return _statusText; }
            set
                {
                if (_statusText != value)
                    {
                    _statusText = value;
                    NotifyOfPropertyChange(() => StatusText);
                    NotifyOfPropertyChange(() => IsStatusBarBusy);
                    }
                }
            }
        private string _statusText;

        /// <summary>
        /// True when there is status text or either service count is above zero. For example, empty
        /// text with a licensing count of 2 gives true.
        /// </summary>
        public bool IsStatusBarBusy { get { return !string.IsNullOrEmpty(StatusText) || IsLicensingBusy || IsSentinelBusy; } }

        public bool IsErrorStatus
            {
            get { return _isErrorStatus; }
            set
                {
                if (_isErrorStatus != value)
                    {
                    _isErrorStatus = value;
                    NotifyOfPropertyChange(() => IsErrorStatus);
                    }
                }
            }
        private bool _isErrorStatus;

        #endregion

        /// <summary>
        /// A Clear message empties the text and resets the error flag. Any other message replaces
        /// the text and sets the error flag only for the Error type.
        /// </summary>
        public void Handle(LogMessage msg)
            {
            if (msg.MessageType == eLogMessageType.Clear)
                {
                clrStatusText();
                }
            else
                {
                StatusText = msg.MessageStr;
                IsErrorStatus = msg.MessageType == eLogMessageType.Error;
                }
            }

        private void clrStatusText()
            {
            StatusText = string.Empty;
            IsErrorStatus = false;
            }

        /// <summary>
        /// Set only inside this class without change notification; doSreenControl passes it
        /// directly to the view.
        /// </summary>
        public eDesiredAdorner DesiredAdorner { get; private set; }

        #region ScreenControl stuff
        /// <summary>
        /// ScreenControl messages from other view models go through the same switch as the internal
        /// calls.
        /// </summary>
        public void Handle(ScreenControl ds)
            {
            doSreenControl(ds.Request);
            }

        /// <summary>
        /// The first three requests set the adorner. LoginDialog picks Dark when there is no user,
        /// Lite when the user is logged in, and Dim when a user exists but is logged out. The two
        /// navigation requests select a screen and leave the adorner unchanged. In every case the
        /// current adorner is then applied to the view again.
        /// </summary>
        private void doSreenControl(eScreenControlRequest dlgRequest)
            {
            switch (dlgRequest)
                {
                case eScreenControlRequest.None:
                    DesiredAdorner = eDesiredAdorner.None;
                    break;

                case eScreenControlRequest.LoginDialog:
                    if (App.SlsUser == null)
                        DesiredAdorner = eDesiredAdorner.Dark;
                    else
                        DesiredAdorner = App.SlsUser.LoggedIn ? eDesiredAdorner.Lite : eDesiredAdorner.Dim;
                    break;

                case eScreenControlRequest.OtherDialog:
                    DesiredAdorner = eDesiredAdorner.SemiDim;
                    break;

                case eScreenControlRequest.ToKeyManager:
                    SelectViewModelIndex(_keyVMindex);
                    break;

                case eScreenControlRequest.ToRMS:
                    SelectViewModelIndex(_rmsVMindex);
                    break;

                default:
                    break;
                }

            // Without an attached view there is nothing to update, and DesiredAdorner still holds
            // the choice.
            if (_theView == null) return;
            MainView tv = _theView as MainView;
            tv.Hide_or_unHide_the_screen(DesiredAdorner);
            }
        #endregion
        }
    }
