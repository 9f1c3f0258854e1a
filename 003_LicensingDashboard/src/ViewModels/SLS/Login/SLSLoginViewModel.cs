/*
 * Signs a user in to SLS and gathers their license data, asking for a company when the licenses do
 * not already have one selected. The constructor fills in the username and password saved by the
 * last successful sign-in. SignIn saves them again only after login, license retrieval and company
 * selection have all succeeded. It then puts the results in LoggedInUser and LoggedInLicenses and
 * closes the view. When the view is closed any other way, these stay null.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Caliburn.Micro;
using MahApps.Metro.Controls;

using SLSLib;

namespace LicensingDashboard.ViewModels.SLS.Login
{
    public class SLSLoginViewModel : ViewModelBase
    {
        private readonly IWindowManager _wdwMgr;

        private string _username;
        private string _password;
        private string _statusText;
        private bool _isErrorStatus;

        //----------------------------------
        // ctor

        public SLSLoginViewModel(IWindowManager wdwMgr)
        {
            _wdwMgr = wdwMgr;

            Username = Properties.Settings.Default.SLSUsername;
            // An empty or unreadable saved value gives an empty password, so CanSignIn stays false
            // until one is typed.
            Password = unprotect(Properties.Settings.Default.SLSPassword);
        }

        //----------------------------------
        // The saved password is encrypted for this Windows user (DPAPI), not kept in plain text.

        private static string protect(string password)
        {
            // The data is protected with no extra entropy, and the bytes are Base64-encoded so the
            // result fits in a string setting.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        private static string unprotect(string saved)
        {
            if (string.IsNullOrEmpty(saved))
                return string.Empty;
            try
            {
                // CurrentUser scope means a value saved under another Windows account fails to
                // decrypt here and is caught below.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(saved), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                // One saved in plain text before is not used: the user types it once more.
                return string.Empty;
            }
        }

        //----------------------------------
        // Property

        public SLSUser LoggedInUser { get; private set; }
        /// <summary>
        /// Both are set together just before the view closes after a complete sign-in.
        /// </summary>
        public SLSLicenses LoggedInLicenses { get; private set; }

        //----------------------------------
        // Commands

        public async Task SignIn()
        {
            clearStatusBar(loc(), "btnSignIn SLSlogin");

            //------------------------

            //---------------------------------
            // Establish user

            var slsUser = new SLSUser();
            // Each step returns an eRetStatus. Any status other than Ok shows its message and
            // stops, leaving the view open for another try.
            eRetStatus retsts = await slsUser.LoginAsync(Username, Password);
            if (retsts != eRetStatus.Ok)
            {
                setStatusError(retsts, loc());
                return;
            }

            //---------------------------------
            // Build up Licenses

            var slsLicenses = new SLSLicenses();
            retsts = await slsLicenses.GetLicenseDataAsync(slsUser, null);    // null => use default ini file
            if (retsts != eRetStatus.Ok)
            {
                setStatusError(retsts, loc());
                return;
            }

            //----------------------------------
            // Show companies

            if (slsLicenses.SelectedCompany == null)
            {
                SLSCompaniesViewModel chooseCompanyVM = new SLSCompaniesViewModel(slsLicenses);
                // Blocks until the company dialog closes. If no company was set there, sign-in
                // stops without saving or closing.
                _wdwMgr.ShowDialog(chooseCompanyVM);

                if (slsLicenses.SelectedCompany == null)
                    return;
            }

            //---------------------------------

            Properties.Settings.Default.SLSUsername = Username;
            // Credentials are written only here, after every step has succeeded, so a failed
            // attempt never replaces the saved ones.
            Properties.Settings.Default.SLSPassword = protect(Password);
            Properties.Settings.Default.Save();

            //---------------------------------
            // Return results to caller re username, password, companies

            LoggedInUser = slsUser;
            LoggedInLicenses = slsLicenses;
            _theView.Close();
        }

        //-------

        public bool CanSignIn { get { return !UsernameIsEmpty && !PasswordIsEmpty; } }

        //----------

        internal async void UserHitReturnToPassword()
        {
            // This method is called directly, not as a Caliburn action, so it checks the SignIn
            // guard itself.
            if (!CanSignIn)
                return;
            await SignIn();
        }

        //----------------------------------
        // Properties

        public bool UsernameIsEmpty { get { return string.IsNullOrEmpty(Username); } }
        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value)
                    return;
                _username = value;
                NotifyOfPropertyChange(() => Username);
                NotifyOfPropertyChange(() => UsernameIsEmpty);
                NotifyOfPropertyChange(() => CanSignIn);

                // Editing either field clears any old error message.
                clearStatusText();
            }
        }

        public bool PasswordIsEmpty { get { return string.IsNullOrEmpty(Password); } }
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value)
                    return;
                _password = value;
                NotifyOfPropertyChange(() => Password);
                NotifyOfPropertyChange(() => PasswordIsEmpty);
                NotifyOfPropertyChange(() => CanSignIn);


                clearStatusText();
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                if (_statusText == value)
                    return;
                _statusText = value;
                NotifyOfPropertyChange(() => StatusText);
            }
        }

        public bool IsErrorStatus
        {
            get { return _isErrorStatus; }
            set
            {
                if (_isErrorStatus == value)
                    return;
                _isErrorStatus = value;
                NotifyOfPropertyChange(() => IsErrorStatus);
            }
        }

        private void clearStatusText()
        {
            StatusText = string.Empty;
        }

        private void setStatusError(eRetStatus retSts, string loc)
        {
            // A status not listed here keeps the previous text, and the error flag is set in every
            // case.
            switch (retSts)
            {
                case eRetStatus.Ok:
                    StatusText = string.Empty;
                    break;

                case eRetStatus.InternalError:
                    StatusText = "Error accesssing License Service";
                    break;

                case eRetStatus.LicenseServiceError:
                    StatusText = "Incorrect Username or Password";
                    break;

                case eRetStatus.RMSlicensePasserMismatch:
                    StatusText = "Internal Error";
                    break;

                case eRetStatus.ResetPasswordEmailError:
                    StatusText = "Error Requesting Password Reset Email";
                    break;
            }

            // Logs the raw status, using the caller's location passed in as loc.
            App.TraceLog(loc, $"login status={retSts}");
            IsErrorStatus = true;
        }

        //----------------------------------
        // Exit

        public void CloseView()
        {
            clearStatusBar(loc(), "btnClose SLSlogin");
            // Closing here leaves LoggedInUser and LoggedInLicenses null.
            _theView.Close();
        }

    }
}
