using Caliburn.Micro;
using LicensingDashboard.Models.Product.Identity;
using System;
using System.Collections.Generic;

namespace LicensingDashboard.ViewModels.InstalledProducts.Dialogs
{
    /// <summary>
    /// Detail popup for USB key licensing: the plugged-in keys for one product; the configure action
    /// is supplied by the caller so this view model only triggers it with the chosen key.
    /// </summary>
    public class KeyDetailsViewModel : LicenseTypeDetailsBaseViewModel
    {
        private readonly Action<uint> _dlgtConfigureKey;

        public KeyDetailsViewModel(Action<uint> dlgtConfigureKey, List<LicenseTypeKeyViewModel> keyList, ProductIdentity prodIdent, string displayProductName, string versionStr) : base(prodIdent, displayProductName, versionStr)
        {
            _dlgtConfigureKey = dlgtConfigureKey;
            KeyList = new BindableCollection<LicenseTypeKeyViewModel>(keyList);
        }

        public BindableCollection<LicenseTypeKeyViewModel> KeyList { get; }

        public void ConfigureKey(LicenseTypeKeyViewModel key)
        {
            clearStatusBar(loc("ConfigureKey"), "btnConfigureKey " + key.KeyID + " for " + ProductName + " " + VersionStr);
            _dlgtConfigureKey(key.KeyID);
        }
    }
}
