/*
 * Uninstalls one product from a key in two round trips through App.Sentinel. DoOperation sends the
 * password with its dashes removed and sets the state to DecryptPassword. The response reaches
 * Handle through the event aggregator and is routed by _removeOp. A successful reply with a
 * nonzero ApplVersion moves the state to UpdateKey and sends a SetKey request. A successful reply
 * to that sets Updated and closes the dialog; the listed failures set ErrorMsg and leave it open.
 */
using System;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;

namespace LicensingDashboard.ViewModels.Key.Dialogs
{
    public class RemoveDlgViewModel : KeyBaseDlgViewModel,
        IHandle<SentinelResponse>
    {
        public RemoveDlgViewModel(IEventAggregator evtAgg, uint keyID, PKEY_Wrapper.PROT_TYPE keyType, USBProduct prod)
        {
            evtAgg.Subscribe(this);
            _keyID = keyID;
            _inpKeyType = keyType;
            _prod = prod;
            DialogTitle = "Uninstall " + prod.ProductName + " from Key";

            RUSPassword = string.Empty;
        }

        /// <summary>
        /// Stays Unknown until DoOperation runs, so any response reaching Handle earlier falls
        /// through the switch in SentinelOpComplete and is ignored.
        /// </summary>
        private eInSentinelOp _removeOp = eInSentinelOp.Unknown;
        private int _operationApplVersion;

        public override void DoOperation()
        {
            _removeOp = eInSentinelOp.DecryptPassword;
            // Dashes are allowed while typing but are removed before sending; for example, "AB-CD"
            // goes out as "ABCD".
            var pwdStr = RUSPassword.Replace("-", string.Empty);
            App.Sentinel.AddRequest(SentinelRequest.UnInstall(pwdStr, _prod, _keyID, _inpKeyType));
        }

        public void Handle(SentinelResponse resp)
        {
            SentinelOpComplete(resp);
        }

        public override void SentinelOpComplete(SentinelResponse resp)
        {
            switch (_removeOp)
            {
                case eInSentinelOp.DecryptPassword:
                    passwordDecrypted(resp);
                    break;
                case eInSentinelOp.UpdateKey:
                    keyUpdated(resp);
                    break;
            }
        }

        public override bool CanDoOperation
        {
            get
            {
                var canDo = RUSPassword.Length >= 18;

                // The getter also sets ErrorMsg. When the password is long enough it shows the
                // irreversible-uninstall warning, and otherwise it clears the text, so the warning
                // follows each re-read of CanDoOperation.
                ErrorMsg = canDo ? (_prod.ProductName + " " + _prod.ProductVersionStr2 + " is about to be uninstalled from the Sentinel key." + Environment.NewLine + Environment.NewLine + "THIS OPERATION CANNOT BE REVERSED.") : string.Empty;

                return canDo;
            }
        }

        public override void BtnClose()
        {
            clearStatusBar(loc("BtnClose", 75), string.Format("btnClose Key {0} remove {1}", _keyID, _prod.ProductName));
            base.BtnClose();
        }

        private void passwordDecrypted(SentinelResponse resp)
        {
            if (resp.Status != PKEY_Wrapper.PKSTS.Success)
            {
                ErrorMsg = "No Sentinel Key found. Please connect the Sentinel key.";
                return;
            }

            // A success status alone is not enough: an ApplVersion of zero is reported as an
            // invalid password.
            if (resp.ApplVersion == 0)
            {
                ErrorMsg = "Invalid Password.";
                return;
            }

            _operationApplVersion = resp.ApplVersion;
            _removeOp = eInSentinelOp.UpdateKey;

            // The state changes before the request goes out, so the reply is routed to keyUpdated.
            // The value written is 40000 plus the returned version; for example, version 12 gives
            // 40012.
            App.Sentinel.AddRequest(SentinelRequest.SetKey(_prod, _prod.ApplicationIndex, 40000 + _operationApplVersion, _keyID, _inpKeyType));
        }

        private void keyUpdated(SentinelResponse resp)
        {
            // Statuses not listed here leave ErrorMsg unchanged and the dialog open.
            switch (resp.Status)
            {
                case PKEY_Wrapper.PKSTS.Success:
                    // Updated must be set before BtnClose, which passes it to DialogClosed;
                    // KeyViewModel also reads it after the modal dialog returns.
                    Updated = true;
                    BtnClose();
                    break;
                case PKEY_Wrapper.PKSTS.MissingKeyOrDriver:
                    ErrorMsg = "No Sentinel Key found. Please connect the Sentinel key.";
                    break;
                case  PKEY_Wrapper.PKSTS.AppAlreadyUnInstalled:
                    ErrorMsg = "Unable to uninstall product which has already been uninstalled." + Environment.NewLine + _contactDALDEVAN;
                    break;
                case PKEY_Wrapper.PKSTS.VersionsDiffer:
                    ErrorMsg = "Unable to uninstall product. Currently installed version differs from Uninstall version." + Environment.NewLine + _contactDALDEVAN;
                    break;
                case PKEY_Wrapper.PKSTS.AppNotInstalled:
                    ErrorMsg = "Unable to uninstall a product which is not installed." + Environment.NewLine + _contactDALDEVAN;
                    break;
            }
        }
    }
}
