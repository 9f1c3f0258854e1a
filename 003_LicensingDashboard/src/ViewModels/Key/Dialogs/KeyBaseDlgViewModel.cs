/*
 * Base view model for the key dialogs: it holds the key ID, key type and product that the derived
 * dialogs act on, the typed or pasted RUSPassword, and an error message. Derived classes override
 * DoOperation, SentinelOpComplete and CanDoOperation, and set Updated on success. They finish
 * through BtnClose, which raises DialogClosed with Updated before closing the view, so a listener
 * learns the outcome.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;

namespace LicensingDashboard.ViewModels.Key.Dialogs
{
    public class KeyBaseDlgViewModel : ViewModelBase
    {
        protected uint _keyID;
        protected PKEY_Wrapper.PROT_TYPE _inpKeyType;
        protected USBProduct _prod;
        protected const string _contactDALDEVAN = "Please contact DALDEVAN Tech.";

        /// <summary>
        /// Steps of a multi-step exchange with App.Sentinel; a derived dialog keeps its current
        /// step so it can tell which step an incoming response belongs to.
        /// </summary>
        protected enum eInSentinelOp { Unknown, DecryptPassword, UpdateKeyES, UpdateKey };

        public bool Updated { get; protected set; }

        public KeyBaseDlgViewModel()
        {
            RUSPassword = string.Empty;
        }

        private string _dialogTitle;

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                if (_dialogTitle == value)
                    return;
                _dialogTitle = value;
                NotifyOfPropertyChange(() => DialogTitle);
            }
        }

        private string _rusPassword;

        public string RUSPassword
        {
            get { return _rusPassword; }
            set
            {
                if (_rusPassword == value)
                    return;
                _rusPassword = value;
                NotifyOfPropertyChange(() => RUSPassword);
                // Changing the password changes whether the operation may run, so CanDoOperation
                // is announced as well.
                NotifyOfPropertyChange(() => CanDoOperation);
            }
        }

        public virtual bool CanDoOperation
        {
            get
            {
                // Dashes count toward the 18 characters, because only the remove dialog's
                // DoOperation strips them, and it does so later.
                return RUSPassword.Length >= 18;
            }
        }

        private string _errorMsg;

        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                if (_errorMsg == value)
                    return;
                _errorMsg = value;
                NotifyOfPropertyChange(() => ErrorMsg);
            }
        }

        public event Action<bool> DialogClosed;

        public void ClearTextBox()
        {
            RUSPassword = string.Empty;
        }

        public void Paste()
        {
            RUSPassword = Clipboard.GetText();
        }

        public virtual void DoOperation()
        {
        }

        public virtual void SentinelOpComplete(SentinelResponse resp)
        {
        }

        public virtual void BtnClose()
        {
            if (DialogClosed != null)
                DialogClosed(Updated);
            _theView.Close();
        }
    }
}
