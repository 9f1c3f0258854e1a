using LicensingDashboard.Models.SLS;
using SLSLib;
using System.Collections.Generic;

namespace LicensingDashboard.Models.Requests
{
    /// <summary>
    /// An empty request type; only its type carries meaning. The user, license and product data
    /// come back in SLSdataResponse.
    /// </summary>
    public class SLSdataRequest
    {
    }

    /// <summary>
    /// The properties are not initialized here, so any of these lists can be null if the sender
    /// leaves them unset.
    /// </summary>
    public class SLSdataResponse
    {
        /// <summary>Gets or sets the SLS user.</summary>
        /// <value>The SLS user.</value>
        public SLSUser SLSuser { get; set; }

        /// <summary>Gets or sets the SLS licenses.</summary>
        /// <value>The SLS licenses.</value>
        public SLSLicenses SLSLicenses { get; set; }

        /// <summary>Gets or sets the subscription licenses.</summary>
        /// <value>The subscription licenses.</value>
        public List<ExpiringLicense> SubscriptionLicenses { get; set; }

        /// <summary>
        /// The server sends us the flattened list of standalone items
        /// which we need for the 'details' dialog.
        /// </summary>
        public List<StandaloneProduct> FlattenedStandaloneProducts { get;set; }

        /// <summary>Gets or sets the network licenses.</summary>
        /// <value>The network licenses.</value>
        public List<ExpiringLicense> NetworkLicenses { get; set; }
    }
}
