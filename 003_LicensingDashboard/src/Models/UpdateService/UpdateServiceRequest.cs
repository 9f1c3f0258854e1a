/*
 * Wraps the ProductIdentity whose updates UpdateServiceQueue should look up. The private
 * constructor makes GetUpdateInfoForProduct the only way to create one, and the identity cannot be
 * changed afterward.
 */
using LicensingDashboard.Models.Product.Identity;

namespace LicensingDashboard.Models.UpdateService
{
    public class UpdateServiceRequest
    {
        public ProductIdentity RequestorProduct { get; }

        private UpdateServiceRequest(ProductIdentity requestorProduct) => RequestorProduct = requestorProduct;

        public static UpdateServiceRequest GetUpdateInfoForProduct(ProductIdentity prodIdent)
            => new UpdateServiceRequest(prodIdent);

    } //end class UpdateServiceRequest
} //end namespace LicensingDashboard.Models.UpdateService
