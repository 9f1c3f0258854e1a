/*
 * Carries the outcome of one update lookup back to subscribers: the requesting product, the parsed
 * version and URL, any exception, and a success flag.
 */
using LicensingDashboard.Models.Product.Identity;
using System;

namespace LicensingDashboard.Models.UpdateService
{
    public class UpdateServiceResponse
    {
        public ProductIdentity RequestorProduct { get; }
        public bool IsSuccess { get; set; }
        public string UpdateVersionStr { get; set; }
        public string UpdateUrl { get; set; }
        public Exception Excp { get; set; }

        public UpdateServiceResponse(UpdateServiceRequest rqst)
        {
            RequestorProduct = rqst.RequestorProduct;
        }

        public void SetStatus()
        {
            // Both values are required, so a URL without a version still counts as failure.
            IsSuccess = !string.IsNullOrEmpty(UpdateUrl) && !string.IsNullOrEmpty(UpdateVersionStr);
        }

    } //end class UpdateServiceResponse

} //end namespace LicensingDashboard.Models.UpdateService
