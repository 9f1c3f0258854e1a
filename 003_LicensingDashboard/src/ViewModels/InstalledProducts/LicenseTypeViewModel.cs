/*
 * Holds the display state for one license type of an installed product and opens detail popups for
 * it. The state covers in-use, reserved and SLS flags, USB key counts, RMS setup and servers, and
 * license counts, and each setter raises a change notification only when the value actually
 * changes. SetUSBKeys reduces a key list to plugged-in and authorizing counts and keeps the list
 * for the key popup. ShowKeyDetails and ShowRMSDetails share one flow: open a popup beside the
 * clicked toggle button, poll for the opened Popup and hook its Closed event. They then publish a
 * message that limits the screen to that popup. The configure callbacks given to each popup close
 * it through the stored _popup and publish a navigation message, while popUpClosed unchecks the
 * stored button and restores the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using Caliburn.Micro;
using LicensingDashboard.Models.Product.Identity;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.ViewModels.InstalledProducts.Dialogs;
using LicensingDashboard.Views.Helpers;
using ZalriVan;
using SLSLib;

namespace LicensingDashboard.ViewModels.InstalledProducts
{
    /// <summary>
    /// View model for one license type of a product, for example Subscription, with the key, RMS
    /// and SLS state shown for it.
    /// </summary>
    public class LicenseTypeViewModel : ViewModelBase
    {
        private readonly IEventAggregator _evtAgg;
        private readonly IWindowManager _wdwMgr;
        private bool _isInUse;
        private bool _isInvalidatedBySLS;
        private bool _isReserved;
        private bool _isInvented;
        private eUSBKeyCount _pluggedInUsbKeysCount;
        private eUSBKeyCount _usbKeyAuthorizeCount;
        private uint _keyID;
        private bool _isRMSconfigured;
        private bool _anyRMSlicensesForThisProductVersion;
        private BindableCollection<ServerRMS> _rmsServerList;
        /// <summary>
        /// Set by each Show*Details call and read later by popUpClosed, so a second popup replaces
        /// the button that gets unchecked on close.
        /// </summary>
        private ToggleButton _srcButton;
        /// <summary>
        /// Found by polling after a popup is shown and used by configureKey and configureRMS; it
        /// stays null if no open popup was found.
        /// </summary>
        private Popup _popup;
        private eSLSlicenseState _SLSlicenseState;
        private string _totalLicensesCount;
        private string _licensesInUseCount;
        /// <summary>
        /// Starts empty so that ShowKeyDetails called before SetUSBKeys passes an empty list to the
        /// popup rather than null.
        /// </summary>
        private List<LicenseTypeKeyViewModel> _keyVMlist = new List<LicenseTypeKeyViewModel>();
        /// <summary>
        /// RMSserverList starts as an empty collection so that ShowRMSDetails can call ToList on it
        /// before any server update arrives.
        /// </summary>
        public LicenseTypeViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg, RegistryStore.eLicenseTypeReg licType, bool fromRegistry)
        {
            _evtAgg = evtAgg;
            _wdwMgr = wdwMgr;
            LicType = licType;
            IsFromRegistry = fromRegistry;
            RMSserverList = new BindableCollection<ServerRMS>();
            SLSlicenseState = eSLSlicenseState.Unknown;
        }
        public RegistryStore.eLicenseTypeReg LicType { get; private set; }

        //Caliburn.Micro doesn't like properties of type enum (bug in the Conventions when dealing with enums)
        //So, redefine the property here as a string
        public string LicTypeStr => ToString();

        /// <summary>
        /// Only Subscription gets a literal name; every other license type uses its enum member
        /// name, which LicTypeStr also returns.
        /// </summary>
        public override string ToString()
        {
            return LicType == RegistryStore.eLicenseTypeReg.Subscription ? "Subscription" : LicType.ToString();
        }

        public bool IsInUse
        {
            get { return _isInUse; }
            set
            {
                // The equality check stops redundant change notifications when the same value is
                // assigned again; the other setters follow the same pattern.
                if (_isInUse == value)
                    return;

                _isInUse = value;
                this.NotifyOfPropertyChange(() => IsInUse);
            }
        }

        public bool IsInvalidatedBySLS
        {
            get { return _isInvalidatedBySLS; }
            set
            {
                if (_isInvalidatedBySLS == value)
                    return;

                _isInvalidatedBySLS = value;
                this.NotifyOfPropertyChange(() => IsInvalidatedBySLS);
            }
        }

        public bool IsReserved
        {
            get { return _isReserved; }
            set
            {
                if (_isReserved == value)
                    return;

                _isReserved = value;
                this.NotifyOfPropertyChange(() => IsReserved);
            }
        }

        public bool IsInvented
        {
            get { return _isInvented; }
            set
            {
                if (_isInvented == value)
                    return;

                _isInvented = value;
                this.NotifyOfPropertyChange(() => IsInvented);
            }
        }

        public bool IsFromRegistry { get; set; }

        /// <summary>
        /// The static properties return fixed eUSBKeyCount values, and SetUSBKeys and
        /// OneOrMoreKeysCount assign and compare through them.
        /// </summary>
        public static eUSBKeyCount NoKeysPluggedIn => eUSBKeyCount.None;

        public static eUSBKeyCount SingleKeyPluggedIn => eUSBKeyCount.Single;

        public static eUSBKeyCount MultipleKeysPluggedIn => eUSBKeyCount.Multiple;

        public eUSBKeyCount USBKeyCount
        {
            get { return _pluggedInUsbKeysCount; }
            set
            {
                if (_pluggedInUsbKeysCount == value)
                    return;

                _pluggedInUsbKeysCount = value;
                this.NotifyOfPropertyChange(() => USBKeyCount);
                // OneOrMoreKeysCount is computed from USBKeyCount and has no setter, so its change
                // must be announced here.
                this.NotifyOfPropertyChange(() => OneOrMoreKeysCount);
            }
        }

        public bool OneOrMoreKeysCount => USBKeyCount != NoKeysPluggedIn;

        public static eUSBKeyCount NoKeyAuthorizes => eUSBKeyCount.None;

        public static eUSBKeyCount SingleKeyAuthorizes => eUSBKeyCount.Single;

        public static eUSBKeyCount MultipleKeysAuthorize => eUSBKeyCount.Multiple;

        public eUSBKeyCount USBKeyAuthorizeCount
        {
            get { return _usbKeyAuthorizeCount; }
            set
            {
                if (_usbKeyAuthorizeCount == value)
                    return;

                _usbKeyAuthorizeCount = value;
                this.NotifyOfPropertyChange(() => USBKeyAuthorizeCount);
            }
        }
        public uint KeyID
        {
            get { return _keyID; }
            set
            {
                if (_keyID == value)
                    return;

                _keyID = value;
                this.NotifyOfPropertyChange(() => KeyID);
            }
        }

        /// <summary>
        /// KeyID is assigned only when exactly one key is plugged in or exactly one of several keys
        /// authorizes; in every other case it keeps its previous value. Example: three keys, two of
        /// them authorizing, give Multiple plugged in and Multiple authorizing, and KeyID does not
        /// change.
        /// </summary>
        public void SetUSBKeys(List<LicenseTypeKeyViewModel> keyVMlist)
        {
            _keyVMlist = keyVMlist;
            switch (keyVMlist.Count)
            {
                case 0:
                    USBKeyCount = NoKeysPluggedIn;
                    USBKeyAuthorizeCount = NoKeyAuthorizes;
                    break;
                case 1:
                    USBKeyCount = SingleKeyPluggedIn;
                    // With a single key, KeyID takes that key's ID even when the key does not
                    // authorize the product.
                    KeyID = keyVMlist[0].KeyID;
                    USBKeyAuthorizeCount = (keyVMlist[0].AuthorizesProduct ? SingleKeyAuthorizes : NoKeyAuthorizes);
                    break;
                default:
                    USBKeyCount = MultipleKeysPluggedIn;
                    // Only keys whose AuthorizesProduct is true are counted, so several plugged-in
                    // keys can still produce None or Single here.
                    var authCnt = keyVMlist.Count(x => x.AuthorizesProduct);
                    switch (authCnt)
                    {
                        case 0:
                            USBKeyAuthorizeCount = NoKeyAuthorizes;
                            break;
                        case 1:
                            USBKeyAuthorizeCount = SingleKeyAuthorizes;
                            KeyID = keyVMlist.First(x => x.AuthorizesProduct).KeyID;
                            break;
                        default:
                            USBKeyAuthorizeCount = MultipleKeysAuthorize;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// p1, p2 and p3 are checked in order and the first non-null one supplies the identity,
        /// name and version; if all three are null, the p3 access throws a NullReferenceException.
        /// </summary>
        public void ShowKeyDetails(ToggleButton srcButton, ProductViewModel p1, ProductViewModel p2, ProductViewModel p3)
        {
            _srcButton = srcButton;
            // These are WPF Popup properties. StaysOpen false closes the popup on a click outside
            // it, and Custom placement positions it with customRightPlacement relative to
            // srcButton.
            Dictionary<string, object> settings = new Dictionary<string, object>
            {
                { "StaysOpen", false },
                { "Placement", PlacementMode.Custom },
                { "PlacementTarget", srcButton },
                { "CustomPopupPlacementCallback", new CustomPopupPlacementCallback(customRightPlacement) }
            };

            ProductIdentity license = (p1 != null) ? p1.ProdIdent : (p2 != null) ? p2.ProdIdent : p3.ProdIdent;
            string product = (p1 != null) ? p1.DisplayProductName : (p2 != null) ? p2.DisplayProductName : p3.DisplayProductName;
            string version = (p1 != null) ? p1.Version2Str : (p2 != null) ? p2.Version2Str : p3.Version2Str;

            // configureKey is handed to the popup view model together with the current key list,
            // so the popup can call back into this object.
            var keyVM = new KeyDetailsViewModel(configureKey, _keyVMlist, license, product, version);
            _wdwMgr.ShowPopup(keyVM, null, settings);

            //It takes a little amount of time to get a popup in the PopupRoot,
            //so poll for a reference to it
            _popup = null;
            // Tries up to 10 times and sleeps 500 ms after each empty result, which blocks the
            // calling thread for up to about 5 seconds. If no popup appears, no Closed handler is
            // attached and no screen-control message is sent.
            for (int i = 0; i < 10 && _popup == null; i++)
            {
                var popups = UIHelpers.GetOpenPopups().ToList();

                if (popups.Count == 0)
                {
                    Thread.Sleep(500);
                    continue;
                }

                // Takes the first open popup that UIHelpers returns.
                _popup = popups[0];
                // Hooking Closed lets popUpClosed reset the toggle button and the screen however
                // the popup is dismissed.
                _popup.Closed += popUpClosed;

                //so the user can't do anything else except work with this popup
                _evtAgg.PublishOnUIThread(ScreenControl.ForOtherDialog());
            }
        }

        /// <summary>
        /// Callback for the key popup. Setting IsOpen to false closes the popup through its Closed
        /// handler, then the key manager is requested with the key ID as text.
        /// </summary>
        private void configureKey(uint keyID)
        {
            _popup.IsOpen = false;
            _evtAgg.PublishOnUIThread(ScreenControl.ToKeyManager(keyID.ToString()));
        }

        /// <summary>
        /// Its current value is passed to RMSdetailsViewModel when the RMS popup opens.
        /// </summary>
        public bool IsRMSconfigured
        {
            get { return _isRMSconfigured; }
            set
            {
                if (_isRMSconfigured == value)
                    return;
                _isRMSconfigured = value;
                this.NotifyOfPropertyChange(() => IsRMSconfigured);
            }
        }

        public bool AnyRMSlicensesForThisProductVersion
        {
            get { return _anyRMSlicensesForThisProductVersion; }
            set
            {
                if (_anyRMSlicensesForThisProductVersion == value)
                    return;
                _anyRMSlicensesForThisProductVersion = value;
                this.NotifyOfPropertyChange(() => AnyRMSlicensesForThisProductVersion);
            }
        }

        public BindableCollection<ServerRMS> RMSserverList
        {
            get { return _rmsServerList; }
            set
            {
                if (_rmsServerList == value)
                    return;
                _rmsServerList = value;
                this.NotifyOfPropertyChange(() => RMSserverList);
            }
        }

        /// <summary>
        /// Replaces the whole collection, which raises a single RMSserverList change notification
        /// instead of one per server.
        /// </summary>
        public void UpdateProductVersionServersRMS(List<ServerRMS> serverFeaturesList)
        {
            RMSserverList = new BindableCollection<ServerRMS>(serverFeaturesList);
        }

        public void ShowRMSDetails(ToggleButton srcButton, ProductViewModel p1, ProductViewModel p2, ProductViewModel p3)
        {
            _srcButton = srcButton;
            Dictionary<string, object> settings = new Dictionary<string, object>
            {
                { "StaysOpen", false },
                { "Placement", PlacementMode.Custom },
                { "PlacementTarget", srcButton },
                { "CustomPopupPlacementCallback", new CustomPopupPlacementCallback(customRightPlacement) }
            };

            string product = (p1 != null) ? p1.DisplayProductName : (p2 != null) ? p2.DisplayProductName : p3.DisplayProductName;
            ProductIdentity prodIdent = (p1 != null) ? p1.ProdIdent : (p2 != null) ? p2.ProdIdent : p3.ProdIdent;
            string version = (p1 != null) ? p1.Version2Str : (p2 != null) ? p2.Version2Str : p3.Version2Str;

            // ToList gives the popup its own list of the current servers, so a later
            // UpdateProductVersionServersRMS does not change what the open popup holds.
            // IsRMSconfigured is also passed by value at this moment.
            var rmsVM = new RMSdetailsViewModel(
                configureRMS,
                IsRMSconfigured,
                RMSserverList.ToList(),
                prodIdent,
                product,
                version);
            _wdwMgr.ShowPopup(rmsVM, null, settings);

            //It takes a little amount of time to get a popup in the PopupRoot,
            //so poll for a reference to it
            _popup = null;
            // Same polling as in ShowKeyDetails: up to 10 tries with a 500 ms wait after each
            // empty result, and nothing is hooked if no popup is found.
            for (int i = 0; i < 10 && _popup == null; i++)
            {
                var popups = UIHelpers.GetOpenPopups().ToList();

                if (popups.Count == 0)
                {
                    Thread.Sleep(500);
                    continue;
                }

                _popup = popups[0];
                _popup.Closed += popUpClosed;

                //so the user can't do anything else except work with this popup
                _evtAgg.PublishOnUIThread(ScreenControl.ForOtherDialog());
            }
        }

        /// <summary>
        /// Callback for the RMS popup: it closes the popup and requests the RMS screen.
        /// </summary>
        private void configureRMS()
        {
            _popup.IsOpen = false;
            _evtAgg.PublishOnUIThread(ScreenControl.ToRMS());
        }

        /// <summary>
        /// Ignores the size and offset arguments and offers one position, 25 units right of the
        /// target's top-left corner, with Vertical as the primary axis WPF uses when it has to move
        /// the popup to fit on screen.
        /// </summary>
        private CustomPopupPlacement[] customRightPlacement(Size popupSize, Size targetSize, Point offset)
        {
            var p = new CustomPopupPlacement(new Point(25, 0), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement[] arrPlacement = { p };
            return arrPlacement;
        }

        private void popUpClosed(object sender, EventArgs e)
        {
            // Unchecks the toggle that opened the popup so that its pressed look matches the
            // closed popup.
            _srcButton.IsChecked = false;
            _evtAgg.PublishOnUIThread(ScreenControl.RestoreNormalScreen());
        }

        /// <summary>
        /// Static accessors return fixed eSLSlicenseState values, and the constructor sets
        /// SLSlicenseState to Unknown at start.
        /// </summary>
        public static eSLSlicenseState SLSProductLicensed => eSLSlicenseState.ProductLicensed;

        public static eSLSlicenseState SLSProductUnknown => eSLSlicenseState.Unknown;

        public eSLSlicenseState SLSlicenseState
        {
            get { return _SLSlicenseState; }
            set
            {
                if (_SLSlicenseState == value)
                    return;
                _SLSlicenseState = value;
                this.NotifyOfPropertyChange(() => SLSlicenseState);
            }
        }

        /// <summary>
        /// Stores the counts as text, with borrowed and non-borrowed in-use licenses summed.
        /// Example: total 10, borrowed 2 and non-borrowed 3 give TotalLicensesCount "10" and
        /// LicensesInUseCount "5".
        /// </summary>
        public void SetLicenseCounts(int totalLicenses, int borrowedCt, int nonBorrowedInUseCt)
        {
            TotalLicensesCount = totalLicenses.ToString();
            LicensesInUseCount = (borrowedCt + nonBorrowedInUseCt).ToString();
        }

        public string TotalLicensesCount
        {
            get { return _totalLicensesCount; }
            set
            {
                // String equality is used here, so a count that produces the same text again
                // raises no notification.
                if (_totalLicensesCount == value)
                    return;
                _totalLicensesCount = value;
                this.NotifyOfPropertyChange(() => TotalLicensesCount);
            }
        }
        public string LicensesInUseCount
        {
            get { return _licensesInUseCount; }
            set
            {
                if (_licensesInUseCount == value)
                    return;
                _licensesInUseCount = value;
                this.NotifyOfPropertyChange(() => LicensesInUseCount);
            }
        }
    }
}
