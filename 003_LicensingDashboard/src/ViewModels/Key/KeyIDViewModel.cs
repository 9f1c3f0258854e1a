/*
 * Holds one key's ID text and whether that key is plugged in. Each property raises a change
 * notification only when its value actually differs, so bound views update.
 */
using Caliburn.Micro;

namespace LicensingDashboard.ViewModels.Key

{
    public class KeyIDViewModel : PropertyChangedBase
    {
        /// <summary>
        /// The ID is stored exactly as given, with no parsing.
        /// </summary>
        public KeyIDViewModel(string keyIDstr )
        {
            KeyIDstr = keyIDstr;
        }

        /// <summary>
        /// Starts false until a caller sets it.
        /// </summary>
        private bool _isPluggedIn;

        public bool IsPluggedIn
        {
            get { return _isPluggedIn; }
            set
            {
                if (_isPluggedIn == value)
                    return;
                _isPluggedIn = value;
                NotifyOfPropertyChange(() => IsPluggedIn);
            }
        }

        private string _keyIDstr;

        public string KeyIDstr
        {
            get { return _keyIDstr; }
            set
            {
                if (_keyIDstr == value)
                    return;
                _keyIDstr = value;
                NotifyOfPropertyChange(() => KeyIDstr);
            }
        }
    }
}
