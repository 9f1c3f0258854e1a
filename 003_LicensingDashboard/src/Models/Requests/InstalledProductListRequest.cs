/*
 * Defines a request message with no data and a response that carries a list of product view
 * models.
 */
using LicensingDashboard.ViewModels.InstalledProducts;
using System.Collections.Generic;

namespace LicensingDashboard.Models.Requests
{
    public class InstalledProductListRequest
    {
        public InstalledProductListRequest()
        {

        }
    }

	public class InstalledProductListResponse 
	{
        /// <summary>
        /// Starts as an empty list rather than null, so a new response can be enumerated without a
        /// null check.
        /// </summary>
        public List<ProductViewModel> ProductList { get; set; } = new List<ProductViewModel>();
    }
}
