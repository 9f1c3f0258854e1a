/*
 * Holds shared state and routines that map licence sources onto per-version product families.
 * _authVersionDict keeps one AuthProductFamily per registered version, and _prodAbbrev2 gives the
 * two-letter code that identifies each slot. Derived classes fill both, then call the clear and
 * update routines followed by a visibility pass. USB and RMS data reach a family only when their
 * version is at least the family's version, while subscription data ignores versions.
 */
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.InstalledProducts;
using SLSLib;
using System.Collections.Generic;
using System.Linq;

using RMS_WrapperLib.Helpers;

namespace LicensingDashboard.Models.Product.Auth
{
    public abstract class AuthAllVersions_base
    {
        #region Data
        protected readonly Dictionary<System.Version, AuthProductFamily> _authVersionDict = new Dictionary<System.Version, AuthProductFamily>();

        protected string[] _prodAbbrev2;
        protected ProductViewModel _familyProdVM;

        /// <summary>
        /// Number of slots; 0 while _prodAbbrev2 is still null, so the clear and logout loops do
        /// nothing before setup.
        /// </summary>
        protected int _ndxCount => (_prodAbbrev2?.Length).GetValueOrDefault(0);

        #endregion Data

        #region Public Methods
        // updates  ------------------------------------------------
        protected void usbRemAll()
        {
            foreach (var auth in _authVersionDict)
            {
                for (int ndx = 0; ndx < _ndxCount; ndx++)
                    auth.Value.RemAllKeys(ndx);
            }
        }

        protected void usbKeyUpdate(List<USBKey> keysForASingleProduct, int prodNdx)
        {
            // Only the first USB product entry carrying the slot's code counts; keys without such
            // an entry are skipped.
            foreach (var key in keysForASingleProduct)
            {
                //check to see if right product
                var usbProd = key.USBProducts.FirstOrDefault(x => x.ProductNameAbbrev2 == _prodAbbrev2[prodNdx]);
                if (usbProd == null)
                    continue;

                // A key authorizes every family whose version is not newer than its own: with
                // families 1.0 and 3.0, a 2.0 key is added to 1.0 only, because 2.0 compared with
                // 3.0 is negative.
                var keyVersion = usbProd.ProductVersionStr2.ToVersion();
                foreach (var auth in _authVersionDict)
                {
                    if (keyVersion.CompareTo(auth.Key) < 0)
                        continue;

                    auth.Value.AddKey(prodNdx, key.KeyID);
                }
            }
        }

        protected void rmsRemAll()
        {
            foreach (var auth in _authVersionDict)
            {
                for (int ndx = 0; ndx < _ndxCount; ndx++)
                    auth.Value.RemAllRMS(ndx);
            }
        }

        protected void rmsUpdate(List<ServerRMS> serverFeatures, int prodNdx)
        {
            foreach (var server in serverFeatures)
            {
                // Same version rule as for USB keys, using the server's first feature with the
                // slot's code; the server name is recorded as the authorizer.
                var rmsFeature = server.FeaturesAsIs.FirstOrDefault(x => x.ProductNameAbbrev2 == _prodAbbrev2[prodNdx]);
                if (rmsFeature == null)
                    continue;

                foreach (var auth in _authVersionDict)
                {
                    if (rmsFeature.Version.CompareTo(auth.Key) < 0)
                        continue;

                    auth.Value.AddRMS(prodNdx, server.ServerName);
                }
            }
        }

        protected void slsUpdate(SLSFeature feat, int prodNdx)
        {
            foreach (var auth in _authVersionDict)
            {
                // A null feature removes this slot's subscription entry from every family; a
                // present one adds it, and AddSLS ignores repeats.
                if (feat == null)
                    auth.Value.RemSLS(prodNdx);
                else
                    auth.Value.AddSLS(prodNdx);
            }
        }

        protected void slsLogOut()
        {
            foreach (var auth in _authVersionDict)
            {
                for (int ndx = 0; ndx < _ndxCount; ndx++)
                    auth.Value.RemSLS(ndx);
            }
        }
        #endregion Public Methods

        protected virtual void toggle_family_visibility()
        {
            foreach (var authItem in _authVersionDict)
            {
                bool anyProductVMsVisible = false;
                for (int ndx = 0; ndx < _ndxCount; ndx++)
                {
                    bool isVisible = authItem.Value.AnyAuthorizersForProduct(ndx);
                    authItem.Value.GetProdVM(ndx).IsVisible = isVisible;
                    if (isVisible)
                        anyProductVMsVisible = true;
                }
                // The single family view model is rewritten on each pass and is shown only when
                // none of this version's products are.
                _familyProdVM.IsVisible = !anyProductVMsVisible;

            }
        }

    }
}
