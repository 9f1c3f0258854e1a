/*
 * Pairs a product's name and Abbrev2 value with the StandaloneLicenses list passed in, stored as
 * the same list object and exposed as PerpetualLicenses.
 */
using System.Collections.Generic;

namespace LicensingDashboard.Models.SLS
{
    public class StandaloneProduct
    {
        public string ProductNameAbbrev2 { get; }
        public string ProductName { get; }

        public List<StandaloneLicenses> PerpetualLicenses { get; }

        public StandaloneProduct(string prodName, string abbrev2, List<StandaloneLicenses> saLicenses)
        {
            ProductName = prodName;
            ProductNameAbbrev2 = abbrev2;
            PerpetualLicenses = saLicenses;
        }

    }
}
