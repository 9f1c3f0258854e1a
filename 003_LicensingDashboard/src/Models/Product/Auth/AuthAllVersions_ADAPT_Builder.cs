/*
 * Keeps licence state for four related products and shows or hides their view models from it.
 * AddVMs puts the four view models in slots 0 to 3 and registers one AuthProductFamily under the
 * first one's version. Each update hands one list or feature per slot to the base routines, then
 * recomputes visibility. A product shows only when something authorizes it, and the family view
 * model shows only when nothing does. AddVMs must run first: until then every slot index is -1 and
 * the code array is null.
 */
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.InstalledProducts;
using SLSLib;
using System.Collections.Generic;

using RMS_WrapperLib.Helpers;

namespace LicensingDashboard.Models.Product.Auth
{
    public class AuthAllVersions_ADAPT_Builder : AuthAllVersions_base
    {

        #region Data
        /// <summary>
        /// Slot indexes shared by _prodAbbrev2 and AuthProductFamily; AddVMs sets them to 0 through
        /// 3 in parameter order.
        /// </summary>
        private int _prodBFndx = -1;
        private int _prodBPndx = -1;
        private int _prodBRndx = -1;
        private int _prodF3ndx = -1;

        #endregion Data

        #region Public Methods

        //setup  --------------------------------------------------

        public void AddVMs(ProductViewModel builderFamilyVM, ProductViewModel builderFndVM, ProductViewModel builderPTvm, ProductViewModel builderRCvm, ProductViewModel builderF3vm)
        {
            _familyProdVM = builderFamilyVM;

            _prodBFndx = 0;
            _prodBPndx = 1;
            _prodBRndx = 2;
            _prodF3ndx = 3;

            _prodAbbrev2 = new string[4];
            _prodAbbrev2[_prodBFndx] = builderFndVM.ProductAbbrev2;
            _prodAbbrev2[_prodBPndx] = builderPTvm.ProductAbbrev2;
            _prodAbbrev2[_prodBRndx] = builderRCvm.ProductAbbrev2;
            _prodAbbrev2[_prodF3ndx] = builderF3vm.ProductAbbrev2;

            // Only the first view model's version becomes the key; a version already present makes
            // Dictionary.Add throw ArgumentException.
            _authVersionDict.Add(builderFndVM.Version2Str.ToVersion(), new AuthProductFamily(builderFndVM, builderPTvm, builderRCvm, builderF3vm));
        }

        // updates  ------------------------------------------------

        public void USBKeyUpdate(List<USBKey> builderFndKeys, List<USBKey> builderPTkeys, List<USBKey> builderRCkeys, List<USBKey> builderF3keys)
        {
            // Clearing all slots first makes each call a full replacement, so keys absent from the
            // new lists drop out instead of lingering or being appended twice.
            usbRemAll();
            usbKeyUpdate(builderFndKeys, _prodBFndx);
            usbKeyUpdate(builderPTkeys, _prodBPndx);
            usbKeyUpdate(builderRCkeys, _prodBRndx);
            usbKeyUpdate(builderF3keys, _prodF3ndx);

            toggle_family_visibility();
        }

        public void RMSupdate(List<ServerRMS> builderFndFeats, List<ServerRMS> builderPTfeats, List<ServerRMS> builderRCfeats, List<ServerRMS> builderF3feats)
        {
            rmsRemAll();
            rmsUpdate(builderFndFeats, _prodBFndx);
            rmsUpdate(builderPTfeats, _prodBPndx);
            rmsUpdate(builderRCfeats, _prodBRndx);
            rmsUpdate(builderF3feats, _prodF3ndx);

            toggle_family_visibility();
        }

        /// <summary>
        /// No clear step here: slsUpdate removes a slot's subscription entry itself when that
        /// slot's feature is null.
        /// </summary>
        public void SLSUpdate(SLSFeature builderFndFeats, SLSFeature builderPTfeats, SLSFeature builderRCfeats, SLSFeature builderF3feats)
        {
            slsUpdate(builderFndFeats, _prodBFndx);
            slsUpdate(builderPTfeats, _prodBPndx);
            slsUpdate(builderRCfeats, _prodBRndx);
            slsUpdate(builderF3feats, _prodF3ndx);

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
