/*
 * Detail dialog model for RMS licensing. It records whether RMS servers are configured, keeps a
 * bindable copy of the server list, and runs the configure action through the delegate its creator
 * passed in.
 */
using Caliburn.Micro;
using LicensingDashboard.Models.Product.Identity;
using LicensingDashboard.Models.Sentinel.RMS;
using System;
using System.Collections.Generic;

namespace LicensingDashboard.ViewModels.InstalledProducts.Dialogs
{
    public class RMSdetailsViewModel : LicenseTypeDetailsBaseViewModel
    {
        private readonly Action _dlgtConfigureRMS;

        private bool _isRMSconfigured;
        private BindableCollection<ServerRMS> _rmsServerList;

        public RMSdetailsViewModel(Action dlgtConfigureRMS, bool serversConfigured, List<ServerRMS> serverList, ProductIdentity prodIdent, string displayProductName, string versionStr) : base(prodIdent, displayProductName, versionStr)
        {
            _dlgtConfigureRMS = dlgtConfigureRMS;
            IsRMSconfigured = serversConfigured;
            // The BindableCollection copies the list's items, so later changes to serverList do
            // not show up here.
            RMSserverList = new BindableCollection<ServerRMS>(serverList);
        }

        public void ConfigureRMS()
        {
            // The status bar is cleared with this button's description before the delegate runs.
            clearStatusBar(loc("ConfigureRMS"), "btnConfigureRMS for " + ProductName + " " + VersionStr);
            _dlgtConfigureRMS();
        }

        public bool IsRMSconfigured
        {
            get => _isRMSconfigured;
            set
            {
                if (_isRMSconfigured == value)
                    return;
                _isRMSconfigured = value;
                NotifyOfPropertyChange(() => IsRMSconfigured);
            }
        }

        /// <summary>
        /// Only IsRMSconfigured raises change notification; this inverse has none of its own.
        /// </summary>
        public bool RMSisNotConfigured => !IsRMSconfigured;

        public BindableCollection<ServerRMS> RMSserverList
        {
            get => _rmsServerList;
            set
            {
                if (_rmsServerList == value)
                    return;
                _rmsServerList = value;
                NotifyOfPropertyChange(() => RMSserverList);
            }
        }
    }
}
