/*
 * Backs the key manager screen: it lists the keys reported by App.Sentinel, tracks the selected
 * key, and fills one shared row per known product with that key's install status. Key lists arrive
 * asynchronously through Handle(SentinelResponse), whether requested by RefreshKeyList or after a
 * remove or upgrade. Remove and Upgrade open modal dialogs, publish ScreenControl messages around
 * them, and request a fresh key list once a dialog reports Updated. Handle(ScreenControl) lets
 * another screen choose the selected key by its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.Key.Dialogs;

namespace LicensingDashboard.ViewModels.Key
{
    public class KeyViewModel : ViewModelBase, IHandle<SentinelResponse>,
        IHandle<ScreenControl>
    {
        private readonly IWindowManager _wdwMgr;
        private readonly IEventAggregator _evtAgg;
        /// <summary>
        /// Holds the same USBProduct objects as _productList and Products, keyed by application
        /// index, so updating an entry found here updates the row the view shows.
        /// </summary>
        private readonly Dictionary<eApplicationIndex, USBProduct> _productDict;
        private readonly List<USBProduct> _productList;

        public KeyViewModel(IWindowManager wdwMgr, IEventAggregator evtAgg)
        {
            _wdwMgr = wdwMgr;
            _evtAgg = evtAgg;
            _evtAgg.Subscribe(this);

            _productList = (from x in DALDEVAN_Applications.AppList
                            orderby x.DisplayOrder
                            select new USBProduct(x.AppNdx, x.Name)).ToList();
            // ToDictionary throws if two applications share an index, so every AppNdx in the list
            // must be unique.
            _productDict = _productList.ToDictionary(x => x.ApplicationIndex, x => x);
            Products = new BindableCollection<USBProduct>(_productList);
        }

        private BindableCollection<USBProduct> _products;

        public BindableCollection<USBProduct> Products
        {
            get { return _products; }
            set
            {
                if (_products == value)
                    return;
                _products = value;
                NotifyOfPropertyChange(() => Products);
            }
        }

        private string _keyTypeStr;

        public string KeyTypeStr
        {
            get { return _keyTypeStr; }
            set
            {
                if (_keyTypeStr == value)
                    return;
                _keyTypeStr = value;
                NotifyOfPropertyChange(() => KeyTypeStr);
            }
        }

        private BindableCollection<USBKey> _keyList;

        public BindableCollection<USBKey> KeyList
        {
            get { return _keyList; }
            set
            {
                if (_keyList == value)
                    return;
                _keyList = value;
                NotifyOfPropertyChange(() => KeyList);
            }
        }

        private USBKey _selectedKey;
        public USBKey SelectedKey
        {
            get { return _selectedKey; }
            set
            {
                if (_selectedKey == value)
                    return;
                _selectedKey = value;
                NotifyOfPropertyChange(() => SelectedKey);

                // Every row is reset on each change of key; Clear is told whether a key is now
                // selected.
                foreach(var p in Products)
                {
                    p.Clear(value != null);
                }

                if (value == null)
                {
                    KeyTypeStr = string.Empty;
                    return;
                }

                refreshUIfromSelectedKey();
            }
        }
        private void refreshUIfromSelectedKey()
        {
            if (SelectedKey == null)
                return;

            // NotProgrammed returns before the product loop, so its rows keep the state Clear gave
            // them. The extended-data flag only chooses mixed case over upper case for the type
            // text.
            var extendedData = SelectedKey.ExtendedDataFlag;
            switch (SelectedKey.KeyType)
            {
                case PKEY_Wrapper.PROT_TYPE.NotProgrammed:
                    KeyTypeStr = "NOT PROGRAMMED";
                    return;
                case PKEY_Wrapper.PROT_TYPE.Standalone:
                    KeyTypeStr = extendedData ? "Standalone" : "STANDALONE";
                    break;
                case PKEY_Wrapper.PROT_TYPE.Network:
                    KeyTypeStr = extendedData ? "Network" : "NETWORK";
                    break;
            }

            foreach (var p in SelectedKey.USBProducts)
            {
                USBProduct prod;
                // A product on the key whose index is absent from the application list is skipped.
                if (!_productDict.TryGetValue(p.ApplicationIndex, out prod))
                    continue;

                prod.Clear(true);
                switch (p.ProtectStatus)
                {
                    case PKEY_Wrapper.PROT_STS.UnInstalled:      //was installed but was then upgraded/uninstalled
                        prod.ProductVersion10 = p.ProductVersion10;
                        prod.ProductStatus = "UNINSTALLED " + prod.ProductVersionStr2;
                        break;
                    case PKEY_Wrapper.PROT_STS.NotInstalled:
                        prod.ProductStatus = "NOT INSTALLED";
                        break;
                    case PKEY_Wrapper.PROT_STS.Installed:
                        prod.IsInstalled = true;
                        // For an installed product, a standalone key shows the version and a
                        // network key shows AUTHORIZED. Any other key type sets IsInstalled but
                        // leaves the status text as Clear left it.
                        switch (SelectedKey.KeyType)
                        {
                            case PKEY_Wrapper.PROT_TYPE.Standalone:
                                prod.ProductVersion10 = p.ProductVersion10;
                                prod.ProductStatus = prod.ProductVersionStr2 ?? "";
                                break;
                            case PKEY_Wrapper.PROT_TYPE.Network:
                                prod.ProductStatus = "AUTHORIZED";
                                break;
                        }
                        break;
                }
            }
        }

        public void RefreshKeyList()
        {
            clearStatusBar(loc("RefreshKeyList", 182), "btnRefresh");
            App.Sentinel.AddRequest(SentinelRequest.GetUSBKeys());
        }

        public void Remove(USBProduct prod)
        {
            if (SelectedKey == null)
                return;

            clearStatusBar(loc("Remove", 193), string.Format("btnRemove from Key {0} {1} {2}", SelectedKey.KeyID, prod.ProductName, prod.ProductVersionStr2));

            // The dialogs run modally: ShowDialog returns only after the dialog closes. The screen
            // is switched to other-dialog mode before the dialog opens and restored on every exit
            // path.
            _evtAgg.BeginPublishOnUIThread(ScreenControl.ForOtherDialog());

            var vmRmv = new RemoveDlgViewModel(_evtAgg, SelectedKey.KeyID, SelectedKey.KeyType, prod);
            _wdwMgr.ShowDialog(vmRmv);
            if (!vmRmv.Updated)
            {
                _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());
                return;
            }

            //refresh the key list to get the latest info about the key status
            App.Sentinel.AddRequest(SentinelRequest.GetUSBKeys(eGetUSBkeysRequestor.Remove, prod));

            // The return-code dialog follows only a successful uninstall. The key list requested
            // just above arrives separately, and Handle shows the uninstall message when it does.
            var vmRet = new ReturnDlgViewModel(_evtAgg, prod, SelectedKey.KeyID);
            _wdwMgr.ShowDialog(vmRet);
            _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());

            if (!vmRet.Updated)
                return;

            // The return code is read back from the clipboard, where
            // ReturnDlgViewModel.CopyToClipboard put it before setting Updated.
            showStatusInfo("Return Code " + Clipboard.GetText() + " for " + prod.ProductName + " " + prod.ProductVersionStr2 + " was placed on Clipboard");
            refreshUIfromSelectedKey();
        }

        public void Upgrade(USBProduct prod)
        {
            if (SelectedKey == null)
                return;

            clearStatusBar(loc("Upgrade", 222), string.Format("btnUpgrade Key {0} {1} currently {2}", SelectedKey.KeyID, prod.ProductName, prod.ProductVersionStr2));

            _evtAgg.BeginPublishOnUIThread(ScreenControl.ForOtherDialog());

            var vmUpgrade = new UpgradeDlgViewModel(_evtAgg, SelectedKey.KeyID, SelectedKey.KeyType, prod);
            _wdwMgr.ShowDialog(vmUpgrade);

            _evtAgg.BeginPublishOnUIThread(ScreenControl.RestoreNormalScreen());

            if (!vmUpgrade.Updated)
                return;

            // Tagged with Upgrade so that Handle shows the update message once the new key list
            // arrives.
            App.Sentinel.AddRequest(SentinelRequest.GetUSBKeys(eGetUSBkeysRequestor.Upgrade, prod));
        }

        public void Handle(SentinelResponse resp)
        {
            // Responses to other request kinds, such as the dialogs' own, are ignored here.
            if (resp.Rqst.RqstType != eSentinelRqst.USBgetKeys)
                return;

            // The whole list is replaced. The selection is then kept by KeyID, falls back to the
            // first key, or is cleared when no key is reported.
            KeyList = new BindableCollection<USBKey>(resp.USBKeys);
            if (KeyList.Count == 0)
            {
                SelectedKey = null;
                return;
            }

            if (SelectedKey == null)
            {
                SelectedKey = KeyList[0];
                // The setter skips its work when handed the object it already holds, so the
                // refresh is called directly to make sure the rows match the new data.
                refreshUIfromSelectedKey();
                return;
            }

            var selKey = KeyList.FirstOrDefault(x => x.KeyID == SelectedKey.KeyID);
            if (selKey == null)
            {
                SelectedKey = KeyList[0];
                refreshUIfromSelectedKey();
                return;
            }

            //update the object
            SelectedKey = selKey;
            refreshUIfromSelectedKey();

            // Status messages appear only when the previously selected key is still present; the
            // early returns above skip them.
            switch (resp.Rqst.GetUSBKeysRequestor)
            {
                case eGetUSBkeysRequestor.Upgrade:
                    showStatusInfo("Sentinel Key updated for " + resp.Rqst.Product.ProductName);
                    break;
                case eGetUSBkeysRequestor.Remove:
                    showStatusInfo(resp.Rqst.Product.ProductName + " was uninstalled from Sentinel Key");
                    break;
                case eGetUSBkeysRequestor.Return:
                    break;
            }
        }

        public void Handle(ScreenControl sc)
        {
            if (sc.Request != eScreenControlRequest.ToKeyManager)
                return;

            uint requestedKeyID;
            // Tag must hold a key ID as a number; for example, "1234" selects key 1234, and any
            // other text is ignored.
            if (!uint.TryParse(sc.Tag, out requestedKeyID))
                return;
            
            var selKey = KeyList.FirstOrDefault(x => x.KeyID == requestedKeyID);

            if (SelectedKey == null)
            {
                // With nothing selected, the match is assigned even when it is null. Otherwise an
                // unknown ID leaves the current selection unchanged.
                SelectedKey = selKey;
                return;
            }

            if (SelectedKey.KeyID == requestedKeyID)
                return;

            if (selKey != null)
                SelectedKey = selKey;
        }
    }
}
