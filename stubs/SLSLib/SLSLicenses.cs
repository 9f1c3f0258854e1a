// Stand-in for SLSLib, the vendor's cloud sign-in and subscription client (the maker's own, not
// published): an account's companies and licences. The account has one company, computed from the
// user name; as a licence service it always refuses: the feature list is empty.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SLSLib
{
    public class SLSLicenses
    {
        public SLSCompany SelectedCompany { get; set; }
        public List<SLSCompany> CompanyList { get; private set; }
        public IEnumerable<SLSFeature> FeaturesList { get; private set; }

        /// <summary>
        /// For a signed-in user: Ok, the account's one company listed and selected (whatever
        /// companyKey names), no features. A signed-out user gets LicenseServiceError.
        /// </summary>
        public Task<eRetStatus> GetLicenseDataAsync(SLSUser user, string companyKey)
        {
            if (!user.LoggedIn)
                return Task.FromResult(eRetStatus.LicenseServiceError);

            var company = new SLSCompany(SLSUser.Hash(user.Username).Substring(0, 16), user.Username);
            CompanyList = new List<SLSCompany> { company };
            SelectedCompany = company;
            FeaturesList = new List<SLSFeature>();
            return Task.FromResult(eRetStatus.Ok);
        }

        /// <summary>The selected company holds no licences.</summary>
        public eRetStatus ParseSelectedCompanyLicenses()
        {
            FeaturesList = new List<SLSFeature>();
            return eRetStatus.Ok;
        }
    }

    public class SLSCompany
    {
        public SLSCompany(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }
        public string Name { get; }
        public string NameUC => Name.ToUpper();
    }
}
