/*
 * Lets the user pick one company from the companies in a set of SLS licenses, with the list
 * optionally narrowed by a name prefix. SLSLicenses then parses the licenses for that company.
 * Accept stores the choice in SLSLicenses and closes only when parsing returns Ok. Otherwise the
 * reason shows in the status text and the dialog stays open. The sign-in code reads
 * SLSLicenses.SelectedCompany after the dialog closes.
 */
using System;
using System.Linq;

using Caliburn.Micro;

using SLSLib;

namespace LicensingDashboard.ViewModels.SLS.Login
{
    public class SLSCompaniesViewModel : ViewModelBase
    {
        private readonly SLSLicenses _slsLicenses;

        private SLSCompany _selectedCompany;
        private BindableCollection<SLSCompany> _companyList;
        private string _findStr;
        private bool _isErrorStatus;
        private string _statusText;

        public SLSCompaniesViewModel(SLSLicenses slsLicenses)
        {
            _slsLicenses = slsLicenses;
            // Starts with every company; FindCompany later replaces this collection with a
            // filtered one.
            CompanyList = new BindableCollection<SLSCompany>(slsLicenses.CompanyList);
        }

        //----------------------------------
        // Properties

        public SLSCompany SelectedCompany
        {
            get { return _selectedCompany; }
            set
            {
                if (_selectedCompany == value)
                    return;
                _selectedCompany = value;
                NotifyOfPropertyChange(() => SelectedCompany);
                // CanAccept depends on the selection, so Caliburn re-checks the Accept guard.
                NotifyOfPropertyChange(() => CanAccept);
            }
        }

        public BindableCollection<SLSCompany> CompanyList
        {
            get { return _companyList; }
            set
            {
                if (_companyList == value)
                    return;
                _companyList = value;
                NotifyOfPropertyChange(() => CompanyList);
            }
        }

        public string FindStr
        {
            get { return _findStr; }
            set
            {
                if (_findStr == value)
                    return;
                _findStr = value;
                NotifyOfPropertyChange(() => FindStr);
                NotifyOfPropertyChange(() => CanFindCompany);
            }
        }

        //----------------------------------
        // Command methods

        public void FindCompany()
        {
            clearStatusBar(loc(), "btnFindCompany SLSCompany");

            //--------------------------

            clearStatusText();

            // The CanFindCompany guard keeps FindStr non-empty here. Each search filters the full
            // list in SLSLicenses, not the previous result, and keeps the companies whose NameUC
            // starts with the upper-cased text: typing "ac" keeps names whose NameUC begins with
            // "AC".
            string findStrUC = FindStr.ToUpper();
            var fltrCompanies = from x in _slsLicenses.CompanyList
                                where x.NameUC.StartsWith(findStrUC)
                                select x;

            var fltrCompaniesList = fltrCompanies.ToList();
            CompanyList = new BindableCollection<SLSCompany>(fltrCompaniesList);

            // No matches still reports "0 companies found" and leaves an empty list.
            setStatusText($"{fltrCompaniesList.Count} companies found");
        }

        public bool CanFindCompany { get { return !string.IsNullOrEmpty(FindStr); } }

        //----------------------------------
        // Status

        private void clearStatusText()
        {
            // Only the text is cleared; IsErrorStatus keeps its last value.
            StatusText = string.Empty;
        }

        private void setStatusText(string msg)
        {
            StatusText = msg;
            // Clears the error flag that setStatusError sets, because a count is not an error.
            IsErrorStatus = false;
        }

        private void setStatusError(eRetStatus retSts)
        {
            // Maps a status to a message. A status not listed here leaves the previous text, and
            // the error flag is set in every case.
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
            IsErrorStatus = true;
        }

        //-------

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

        //----------------------------------
        // Accept & Close

        public void Accept()
        {
            clearStatusBar(loc(), "btnAccept SLSCompany");

            //--------------------------

            _slsLicenses.SelectedCompany = SelectedCompany;
            // The selection is stored before parsing, so SLSLicenses parses the licenses of the
            // chosen company.
            eRetStatus retSts = _slsLicenses.ParseSelectedCompanyLicenses();
            if(retSts != eRetStatus.Ok)
            {
                // On failure the dialog stays open, so the user can pick another company or close
                // it.
                setStatusError(retSts);
                return;
            }

            _theView.Close();
        }

        public void CloseView()
        {
            clearStatusBar(loc(), "btnClose SLSCompany");
            // Closing without Accept leaves SLSLicenses.SelectedCompany unchanged, and the sign-in
            // code stops when that is still null.
            _theView.Close();
        }

        public bool CanAccept { get { return SelectedCompany != null; } }
    }
}
