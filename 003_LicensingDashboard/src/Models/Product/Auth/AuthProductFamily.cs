/*
 * Holds, for one version, the product view models and their current authorizers in parallel arrays
 * indexed by slot. Each slot maps licence type to a list of AuthDetail. Add methods create a list
 * on first use and the removal methods drop the whole entry, so no entry is left with an empty
 * list. That is why AnyAuthorizersForProduct can test the dictionary count alone. A slot index
 * outside 0 to the view-model count minus one throws IndexOutOfRangeException.
 */
using LicensingDashboard.ViewModels.InstalledProducts;
using ZalriVan;
using System.Collections.Generic;

namespace LicensingDashboard.Models.Product.Auth
{
    public class AuthProductFamily
    {
        //Data  ---------------------------
        private readonly ProductViewModel[] _products;

        private readonly Dictionary<RegistryStore.eLicenseTypeReg,List<AuthDetail>>[] _authDicts;

        //ctor  ---------------------------

        public AuthProductFamily(params ProductViewModel[] prodVMs)
        {
            // One empty dictionary per view model, in the order given, so slot n of both arrays
            // refers to the same product.
            _authDicts = new Dictionary<RegistryStore.eLicenseTypeReg, List<AuthDetail>>[prodVMs.Length];
            _products = new ProductViewModel[prodVMs.Length];
            for (int ndx = 0; ndx < prodVMs.Length; ndx++)
            {
                _authDicts[ndx] = new Dictionary<RegistryStore.eLicenseTypeReg, List<AuthDetail>>();
                _products[ndx] = prodVMs[ndx];
            }
        }

        // public methods   --------------------

        public ProductViewModel GetProdVM(int prodNdx)
        {
            return _products[prodNdx];
        }

        public bool AnyAuthorizersForProduct(int prodNdx)
        {
            return _authDicts[prodNdx].Count > 0;
        }
        public void AddKey(int prodNdx, uint keyId)
        {
            List<AuthDetail> list;
            if (!_authDicts[prodNdx].TryGetValue(RegistryStore.eLicenseTypeReg.Key, out list))
            {
                list = new List<AuthDetail>();
                _authDicts[prodNdx].Add(RegistryStore.eLicenseTypeReg.Key, list);
            }

            // Keys are appended without a duplicate check; the base class clears the slot before
            // each refresh.
            list.Add(AuthDetail.CreateKeyAuth(keyId));
        }

        public void RemAllKeys(int prodNdx)
        {
            _authDicts[prodNdx].Remove(RegistryStore.eLicenseTypeReg.Key);
        }

        public void AddRMS(int prodNdx, string serverName)
        {
            List<AuthDetail> list;
            if (!_authDicts[prodNdx].TryGetValue(RegistryStore.eLicenseTypeReg.Network, out list))
            {
                list = new List<AuthDetail>();
                _authDicts[prodNdx].Add(RegistryStore.eLicenseTypeReg.Network, list);
            }

            list.Add(AuthDetail.CreateRMSauth(serverName));
        }

        public void RemAllRMS(int prodNdx)
        {
            _authDicts[prodNdx].Remove(RegistryStore.eLicenseTypeReg.Network);
        }

        public void AddSLS(int prodNdx)
        {
            List<AuthDetail> list;
            // Unlike keys and servers, a subscription is recorded at most once per slot; a second
            // AddSLS returns early.
            if (_authDicts[prodNdx].TryGetValue(RegistryStore.eLicenseTypeReg.Subscription, out list))
                return;

            list = new List<AuthDetail>() { AuthDetail.CreateSLSauth() };
            _authDicts[prodNdx].Add(RegistryStore.eLicenseTypeReg.Subscription, list); 
        }

        public void RemSLS(int prodNdx)
        {
            _authDicts[prodNdx].Remove(RegistryStore.eLicenseTypeReg.Subscription);
        }
    }
}
