/*
 * Groups license-server entries by product. Each product holds its versions, sorted newest first,
 * and each version holds the servers that host it. Add finds or creates the version and subscribes
 * to its ShowServerList event, so clicking any version rebuilds VersionServerList from the
 * distinct server names of every clicked version. VersionServerList stays null until that first
 * click, and IsVersionServerListVisible reports this to the view. Each setter returns early on an
 * unchanged value and otherwise raises a change notification.
 */
using Caliburn.Micro;
using RMS_WrapperLib.Helpers;
using LicensingDashboard.Models.Product;
using System.Collections.Generic;
using System.Linq;

namespace LicensingDashboard.Models.Sentinel.RMS.ProductTree
{
    public class ProductRMS : PropertyChangedBase
    {
        private string                        _productAbbrev2;
        private string                        _productName;
        private BindableCollection<ProductVersionRMS> _versionList;
        private BindableCollection<string>            _serverList;

        public ProductRMS(string productName)
        {
            ProductName        = productName;
            // The abbreviation is looked up by product name; a name that isn't found gets an empty
            // string rather than null.
            ProductAbbrev2     = LicensingDashboard.Models.Product.Identity.AllProducts.GetProductFromName(productName)?.Abbrev2 ?? string.Empty;
            VersionList        = new BindableCollection<ProductVersionRMS>();
        }


        public void Add(string productVersion, ServerRMS server)
        {
            // Versions are matched on the exact string, not on the parsed Version.
            ProductVersionRMS vers = VersionList.FirstOrDefault(x => x.VersionStr == productVersion);
            if (vers == null)
            {
                // Set event handler up at creation time
                vers = new ProductVersionRMS(productVersion);
                // The handler reads VersionList when a click happens, so versions added later are
                // included. For example, if A is clicked with servers S1,S2 and B is clicked with
                // S2,S3, the list becomes S1,S2,S3. With nothing clicked, the list is empty but
                // not null, so it stays visible.
                vers.ShowServerList += (versionVM) =>
                 {
                     var versionServerNames =    VersionList
                                                    .Where(x => x.IsVersionClicked)
                                                    .SelectMany(parent => parent.ServerList, (parent, child) => new
                                                    {
                                                        Server     = parent,
                                                        ServerName = child.ServerName
                                                    })
                                                    .Select(x => x.ServerName)
                                                    .Distinct()
                                                    .ToList();

                     VersionServerList = new BindableCollection<string>(versionServerNames);

                 };

                VersionList.Add(vers);

                // do a sort at this pt
                if (VersionList.Count > 1)
                {
                    // A new sorted collection is assigned instead of sorting in place, so the
                    // VersionList setter fires and the view rebinds. vers is the same object in
                    // the new collection, so the Add below still reaches it.
                    var crap = VersionList.OrderByDescending(x => x.Version, Comparer<System.Version>.Create((left,right) => left.VersionCompare(right)));
                    VersionList = new BindableCollection<ProductVersionRMS>(crap);
                }
            }

            // The server is added even when the version already existed; servers already in the
            // list are not filtered out.
            vers.Add(server);
        }


        public string ProductAbbrev2
        {
            get => _productAbbrev2;
            set
            {
                if (_productAbbrev2 == value) return;

                _productAbbrev2 = value;
                NotifyOfPropertyChange(() => ProductAbbrev2);
            }
        }
        /// <summary>
        /// The full product name
        /// </summary>
        public string ProductName
        {
            get => _productName;
            set
            {
                if (_productName == value) return;

                _productName = value;
                NotifyOfPropertyChange(() => ProductName);
            }
        }

        /// <summary>
        /// This list corresponds to _productName
        /// </summary>
        public BindableCollection<ProductVersionRMS> VersionList
        {
            get => _versionList;
            set
            {
                if (_versionList == value) return;

                _versionList = value;
                NotifyOfPropertyChange(() => VersionList);
            }
        }

        /// <summary>
        /// This list is bound to DataTree item click event and
        /// corresponds to _version
        /// </summary>
        public BindableCollection<string> VersionServerList
        {
            get => _serverList;
            set
            {
                if (_serverList == value) return;

                _serverList = value;
                NotifyOfPropertyChange(() => VersionServerList);
                // Visibility is derived from VersionServerList and has no setter, so it must be
                // notified here on every change.
                NotifyOfPropertyChange(() => IsVersionServerListVisible);
            }
        }
        // Show/hide the 'rest of the tree' content whether content exists or not
        // Content will be null until user double-clicks
        // This way the tree doesn't shrink when content is being viewed
        public bool IsVersionServerListVisible
        {
            get => VersionServerList != null;
        }
    }
}
