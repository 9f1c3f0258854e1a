/*
 * Applies the same slot scheme as the four-product variant to two products. AddVMs places prodPT
 * in slot 0 and prodRP in slot 1 and registers one AuthProductFamily under prodPT's version. Each
 * update feeds per-slot USB, RMS or subscription data to the base routines, then reruns the shared
 * visibility pass.
 */
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.InstalledProducts;
using SLSLib;
using System.Collections.Generic;

using RMS_WrapperLib.Helpers;

namespace LicensingDashboard.Models.Product.Auth
{
    public class AuthAllVersions_ADAPT_PTRC : AuthAllVersions_base
    {

        #region Data
        private int _prodPTndx = -1;
        private int _prodRPndx = -1;
        #endregion Data

        #region Public Methods

        //setup  --------------------------------------------------

        public void AddVMs(ProductViewModel builderFamilyVM, ProductViewModel prodPT, ProductViewModel prodRP)
        {
            _familyProdVM = builderFamilyVM;

            _prodPTndx = 0;
            _prodRPndx = 1;

            _prodAbbrev2 = new string[2];
            _prodAbbrev2[_prodPTndx] = prodPT.ProductAbbrev2;
            _prodAbbrev2[_prodRPndx] = prodRP.ProductAbbrev2;

            // Both view models share prodPT's version; a second AddVMs with the same version makes
            // Dictionary.Add throw.
            _authVersionDict.Add(prodPT.Version2Str.ToVersion(), new AuthProductFamily(prodPT, prodRP));
        }

        // updates  ------------------------------------------------
        public void USBKeyUpdate(List<USBKey> ptKeys, List<USBKey> rpKeys)
        {
            usbRemAll();
            usbKeyUpdate(ptKeys, _prodPTndx);
            usbKeyUpdate(rpKeys, _prodRPndx);

            toggle_family_visibility();
        }

        public void RMSupdate(List<ServerRMS> ptServerFeatures, List<ServerRMS> rpServerFeatures)
        {
            // RMS entries for both slots are wiped before re-adding, so a server that no longer
            // reports a feature stops counting as an authorizer.
            rmsRemAll();
            rmsUpdate(ptServerFeatures, _prodPTndx);
            rmsUpdate(rpServerFeatures, _prodRPndx);

            toggle_family_visibility();
        }

        public void SLSUpdate(SLSFeature ptFeat, SLSFeature rpFeat)
        {
            slsUpdate(ptFeat, _prodPTndx);
            slsUpdate(rpFeat, _prodRPndx);

            toggle_family_visibility();
        }

        public void SLSLogOut()
        {
            slsLogOut();
            toggle_family_visibility();
        }

        #endregion Public Methods

    }
}
