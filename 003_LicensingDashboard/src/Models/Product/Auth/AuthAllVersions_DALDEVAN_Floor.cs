/*
 * Handles a pair in which the parent view model itself stands in for the family. Slot 0 holds
 * prodES and slot 1 the parent, and both are keyed by the parent's version. Updates use the base
 * routines but finish with this class's own toggle_visibility rather than
 * toggle_family_visibility. As a result, _familyProdVM, which AddVMs here never sets, is not read.
 */
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.InstalledProducts;
using SLSLib;
using System.Collections.Generic;

using RMS_WrapperLib.Helpers;

namespace LicensingDashboard.Models.Product.Auth
{
    public class AuthAllVersions_DALDEVAN_Floor : AuthAllVersions_base
    {
        #region Data
        private int _prodESndx = -1;
        private int _prodFLndx = -1;

        #endregion Data

        #region Public Methods

        //setup  --------------------------------------------------

        public void AddVMs(ProductViewModel parentVM, ProductViewModel prodES)
        {
            _prodESndx = 0;
            _prodFLndx = 1;

            _prodAbbrev2 = new string[2];
            _prodAbbrev2[_prodESndx] = prodES.ProductAbbrev2;
            _prodAbbrev2[_prodFLndx] = parentVM.ProductAbbrev2;

            _authVersionDict.Add(parentVM.Version2Str.ToVersion(), new AuthProductFamily(prodES, parentVM));
        }

        // updates  ------------------------------------------------
        public void USBKeyUpdate(List<USBKey> esKeys, List<USBKey> flKeys)
        {
            usbRemAll();
            usbKeyUpdate(esKeys, _prodESndx);
            usbKeyUpdate(flKeys, _prodFLndx);

            toggle_visibility();
        }

        public void RMSupdate(List<ServerRMS> esServerFeatures, List<ServerRMS> flServerFeatures)
        {
            rmsRemAll();
            rmsUpdate(esServerFeatures, _prodESndx);
            rmsUpdate(flServerFeatures, _prodFLndx);

            toggle_visibility();
        }

        public void SLSUpdate(SLSFeature esFeat, SLSFeature flFeat)
        {
            slsUpdate(esFeat, _prodESndx);
            slsUpdate(flFeat, _prodFLndx);

            toggle_visibility();
        }

        public void SLSLogOut()
        {
            slsLogOut();
            toggle_visibility();
        }

        #endregion Public Methods

        #region Non-public
        /// <summary>
        /// Shows slot 0 only when it has an authorizer, and keeps slot 1 visible unless slot 0 is
        /// licensed and slot 1 is not. Example: a key for slot 0 alone hides slot 1; no authorizers
        /// at all hide slot 0 and show slot 1; authorizers for both show both.
        /// </summary>
        private void toggle_visibility()
        {
            foreach (var authItem in _authVersionDict)
            {
                bool hasESforVersion = authItem.Value.AnyAuthorizersForProduct(_prodESndx);
                authItem.Value.GetProdVM(_prodESndx).IsVisible = hasESforVersion;
                authItem.Value.GetProdVM(_prodFLndx).IsVisible = !hasESforVersion || authItem.Value.AnyAuthorizersForProduct(_prodFLndx);
            }
        }
        #endregion Non-public
    }
}
