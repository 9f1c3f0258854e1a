/*
 * A change-notifying holder for one key's ID, whether that key authorizes the product, and the
 * product version string stored on the key.
 */
using Caliburn.Micro;
using PropertyChanged;

namespace LicensingDashboard.ViewModels.InstalledProducts
{
    [AddINotifyPropertyChangedInterface]
    public class LicenseTypeKeyViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Leaves KeyVersionStr null, so ProductIsOnKey is false, and leaves AuthorizesProduct
        /// false.
        /// </summary>
        public LicenseTypeKeyViewModel(uint keyID) { KeyID = keyID; }
        public LicenseTypeKeyViewModel(uint keyID, string keyVersionStr, bool authorizesProduct )
        {  KeyID = keyID; AuthorizesProduct = authorizesProduct; KeyVersionStr = keyVersionStr; }
        public uint KeyID {
            get { return _keyID; }
            set { if (_keyID == value) return;  _keyID = value;  NotifyOfPropertyChange(()=>KeyID); }
        }
        public bool AuthorizesProduct {
            get { return _authorizesProduct; }
            set {  if (_authorizesProduct == value) return;  _authorizesProduct = value;  NotifyOfPropertyChange(()=>AuthorizesProduct);  }
        } 
        /// <summary>
        /// True exactly when a version string is set, even an empty one.
        /// </summary>
        public bool ProductIsOnKey => KeyVersionStr != null;
        public string KeyVersionStr {
            get { return _keyVersionStr; }
            set {
                if (_keyVersionStr == value) return;
                _keyVersionStr = value;
                NotifyOfPropertyChange(()=>KeyVersionStr);
            }
        }

        private uint _keyID;
        private bool _authorizesProduct;
        private string _keyVersionStr;
    }
}
