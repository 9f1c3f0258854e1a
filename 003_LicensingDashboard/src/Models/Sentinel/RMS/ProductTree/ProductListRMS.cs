using RMS_WrapperLib.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LicensingDashboard.Models.Sentinel.RMS.ProductTree
{
    public class ProductListRMS : List<ProductRMS>
    {
        public const string ProductList_HeaderCsv   = "Product,Version,Server,TotalLicenses";

        #region Business Methods to change TreeView

        /// <summary>
        /// For this server sKey update all ProdTreeItems that match 
        /// Don't care if ProdTreeItem is selected - this is used to trace back features from the server
        /// </summary>
        /// <param name="server"></param>
        public void SelectServer(ServerRMS server)
        {
            setClrServer(server, true);
        }


        /// <summary>
        /// For this server sKey, find ProdTreeItem's with the selected status and clear it
        /// </summary>
        public void ClearServer(ServerRMS server)
        {
            setClrServer(server, false);
        }


        /// <summary>
        /// Servers are matched by exact ServerName here, not by the upper-cased name.
        /// </summary>
        private void setClrServer(ServerRMS server, bool doSet)
        {
            // Get VersionList combination
            foreach (ProductRMS prod in this)
            {
                // All version conbinations are not possible
                foreach (ProductVersionRMS vers in prod.VersionList)
                {
                    bool inServer = vers.ServerList.Any(x => x.ServerName == server.ServerName);
                    // WasFound
                    if (inServer)
                        vers.VersionHasSelectedServer = doSet;
                }
            }

        }


        public void ClearAllClickedVersions()
        {
            foreach (ProductRMS prod in this)
            {
                // Setting this to null hides the server panel through IsVersionServerListVisible.
                prod.VersionServerList = null;
                foreach (ProductVersionRMS vers in prod.VersionList)
                    vers.IsVersionClicked = false;
            }
        }

        #endregion


        /// <summary>
        /// The header constant is not included in the output. Rows are separated by newlines, with
        /// no trailing newline.
        /// </summary>
        public string ToCSV()
        {
            string csv = string.Empty;
            bool first = true;

            foreach (ProductRMS prod in this)
            {
                foreach (ProductVersionRMS vers in prod.VersionList)
                {
                    foreach (ServerRMS serverRMS in vers.ServerList)
                    {
                        if (!first)
                            csv += System.Environment.NewLine;

                        // First throws if the server's features no longer contain this product and
                        // version, for example after SetFeatures failed later.
                        int totLics = serverRMS.FeaturesAsync
                                        .First(x => x.ProductName == prod.ProductName
                                                 && x.VersionStr  == vers.VersionStr)
                                        .TotalLicenses;
                        // Version and license count are written without Dq, so they are not
                        // quoted.
                        csv += $"{prod.ProductName.Dq()},{vers.VersionStr},{serverRMS.ServerName.Dq()},{totLics}";

                        first = false;
                    }
                }
            }
            return csv;
        }

    }
}
