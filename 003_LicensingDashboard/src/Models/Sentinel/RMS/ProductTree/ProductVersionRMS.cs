/*
 * Represents one version node in the product tree. It holds the version string, a parsed Version
 * used for sorting, and the servers that host this version. ShowServersCmd calls showServers,
 * which flips IsVersionClicked and then raises ShowServerList so the owning product can recompute
 * its server list. VersionHasSelectedServer is set from outside to highlight versions found on a
 * chosen server.
 */
using Caliburn.Micro;
using RMS_WrapperLib.Helpers;
using LicensingDashboard.ViewModels.Helpers;
using System;

namespace LicensingDashboard.Models.Sentinel.RMS.ProductTree
{
    public class ProductVersionRMS : PropertyChangedBase
    {
        #region Events

        public event Action<ProductVersionRMS> ShowServerList;

        #endregion


        #region Fields

        private string                 _versionStr;
        private bool                   _isVersionClicked;
        private bool                   _versionHasSelectedServer;
        private BindableCollection<ServerRMS> _serverList;

        #endregion


        public ProductVersionRMS(string versionStr)
        {
            VersionStr       = versionStr;
            // This is parsed once and is read-only, so later changes to VersionStr do not change
            // Version or the sort order.
            Version          = versionStr.ToVersion();

            ServerList       = new BindableCollection<ServerRMS>();
            ShowServersCmd = new DelegateCommand(showServers);
        }


        public string VersionStr
        {
            get => _versionStr;
            set
            {
                if (_versionStr == value) return;

                _versionStr = value;
                NotifyOfPropertyChange(() => VersionStr);
            }
        }

        public Version Version { get; }


        public void Add(ServerRMS server)
        {
            // There is no duplicate check; the same server can be added twice.
            ServerList.Add(server);
        }

        public DelegateCommand ShowServersCmd { get; set; }

        public void showServers()
        {
            // The flag is flipped before the event is raised, so the handler already counts this
            // version as clicked, or as unclicked on the second press.
            IsVersionClicked = ! IsVersionClicked;

            // If nothing has subscribed, only the flag changes.
            ShowServerList?.Invoke(this);
        }

        // This is to keep track of which ((Version, Server(s)) combination) order is clicked
        public bool IsVersionClicked
        {
            get => _isVersionClicked;
            set
            {
                if (_isVersionClicked == value) return;

                _isVersionClicked = value;
                NotifyOfPropertyChange(() => IsVersionClicked);
            }
        }

        // Highlights (turns on/off) this version in case a LicenseServer is selected
        public bool VersionHasSelectedServer
        {
            get => _versionHasSelectedServer;
            set
            {
                if (_versionHasSelectedServer == value) return;

                _versionHasSelectedServer = value;
                NotifyOfPropertyChange(() => VersionHasSelectedServer);
            }
        }

        /// <summary>
        /// A collection of LicServers that host this product/version
        /// </summary>
        public BindableCollection<ServerRMS> ServerList
        {
            get => _serverList;
            set
            {
                if (_serverList == value) return;

                _serverList = value;
                NotifyOfPropertyChange(() => ServerList);
            }
        }

    }
}
