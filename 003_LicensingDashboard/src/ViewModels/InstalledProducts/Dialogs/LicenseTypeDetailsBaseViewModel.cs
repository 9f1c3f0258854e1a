/*
 * Base view model for license-type detail dialogs. The constructor sets the display name and
 * version, which raise change notification when they are later altered. The family and
 * abbreviation properties read straight from the ProductIdentity and never notify.
 */
using Caliburn.Micro;
using LicensingDashboard.Models.Product.Identity;

namespace LicensingDashboard.ViewModels.InstalledProducts.Dialogs
{
    public class LicenseTypeDetailsBaseViewModel : ViewModelBase
    {
        private readonly ProductIdentity _prodIdent;

        private string _productName;
        private string _versionStr;

        public LicenseTypeDetailsBaseViewModel(ProductIdentity prodIdent, string displayProductName, string versionStr)
        {
            ProductName = displayProductName;
            VersionStr = versionStr;
            // The setters above do not read _prodIdent, so assigning it last is harmless.
            _prodIdent = prodIdent;
        }

        public bool IsA_ProductFamily
          => _prodIdent.IsA_ProductFamily;
        public bool IsA_SpecificProduct
          => _prodIdent.IsA_SpecificProduct;
        public string ProductFamilyName
          => _prodIdent.ProductFamilyName;

        public string ProductName
        {
            get => _productName;
            set
            {
                // Equal values return early, so setting the same name raises no notification.
                if (_productName == value)
                    return;
                _productName = value;
                NotifyOfPropertyChange(() => ProductName);
            }
        }

        public string ProductNameAbbrev2
          => _prodIdent.Abbrev2;

        public string VersionStr
        {
            get => _versionStr;
            set
            {
                if (_versionStr == value)
                    return;
                _versionStr = value;
                NotifyOfPropertyChange(() => VersionStr);
            }
        }
    }
}
