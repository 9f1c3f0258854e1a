using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.RMS.ProductTree;
using System.Collections.Generic;

namespace LicensingDashboard.Models.Requests
{
    /// <summary>
    /// An empty request type; only its type carries meaning. The data comes back in
    /// RMSdataResponse.
    /// </summary>
    public class RMSdataRequest
    {
    }

    public class RMSdataResponse
    {
        /// <summary>Gets or sets the preferred servers.</summary>
        /// <value>The preferred servers.</value>
        public List<ServerRMS> PreferredServers { get; set; }
        /// <summary>Gets or sets the product list of RMS licenses possibly installed</summary>
        /// <value>The product list.</value>
        public List<ProductRMS> ProductList { get; set; }

        /// <summary>Gets or sets the server last used.</summary>
        /// <value>The server last used.</value>
        public string ServerLastUsed { get; set; }
    }

}
