using System;
using System.Collections.Generic;
using System.Linq;
using ZalriVan.RegistryStore;

namespace LicensingDashboard.ViewModels.InstalledProducts.Dialogs
{
    /// <summary>
    /// Chooser for a product's license type, or for up to three in order; the caller reads Chosen
    /// and the chosen types after the dialog closes. Starts from the types in the registry.
    /// </summary>
    public class ConfigureLicenseTypeViewModel : ViewModelBase
    {
        public ConfigureLicenseTypeViewModel(string productNameVersion, bool isMultiple, List<eLicenseTypeReg> currentLicTypes)
        {
            DialogTitle = "License type(s) for " + productNameVersion;
            IsMultiple = isMultiple;
            LicenseType1 = currentLicTypes.ElementAtOrDefault(0);
            LicenseType2 = currentLicTypes.ElementAtOrDefault(1);
            LicenseType3 = currentLicTypes.ElementAtOrDefault(2);
        }

        public string DialogTitle { get; }
        public bool IsMultiple { get; }
        public eLicenseTypeReg[] LicenseTypeChoices => (eLicenseTypeReg[])Enum.GetValues(typeof(eLicenseTypeReg));
        public eLicenseTypeReg LicenseType1 { get; set; }
        public eLicenseTypeReg LicenseType2 { get; set; }
        public eLicenseTypeReg LicenseType3 { get; set; }
        public bool Chosen { get; private set; }

        public void Ok()
        {
            clearStatusBar(loc("Ok"), "btnOk " + DialogTitle);
            Chosen = true;
            _theView.Close();
        }

        public void Cancel()
        {
            clearStatusBar(loc("Cancel"), "btnCancel " + DialogTitle);
            _theView.Close();
        }
    }
}
