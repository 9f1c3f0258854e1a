/*
 * A dialog that upgrades one USB product on one key, with an optional change between standalone
 * and network key types. Choosing a type different from the key's current one shows a warning, and
 * DoOperation then maps the choice to a reprogram type. The Sentinel responses drive a small state
 * machine through _upgradeOp: DecryptPassword runs first, then UpdateKeyES for the Foundation
 * product only, then UpdateKey, whose status either sets an error message or closes the dialog as
 * updated.
 */
using System;
using static System.String;
using static ClientProgramKeyLib.PKEY_Wrapper;
using System.Linq;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;
using PropertyChanged;

namespace LicensingDashboard.ViewModels.Key.Dialogs
{
    [AddINotifyPropertyChangedInterface]
    public class UpgradeDlgViewModel : KeyBaseDlgViewModel, IHandle<SentinelResponse>
    {
        public UpgradeDlgViewModel(
             IEventAggregator evtAgg,            
             uint keyID, 
             PROT_TYPE keyType,  
             USBProduct prod
            )
        {
            evtAgg.Subscribe(this); // IHandle
            _keyID = keyID; _inpKeyType = keyType; _prod = prod;

            DialogTitle = "Upgrade Key for " + _prod.ProductName;

            var newList = new [] { new KeyUpgradeType(PROT_TYPE.Standalone), new KeyUpgradeType(PROT_TYPE.Network)};
            KeyUpgradeTypes = new BindableCollection<KeyUpgradeType>(newList);
            // Preselects the entry that matches the key's current type, so the dialog opens with
            // no type change and no warning.
            SelectedKeyUpgradeType = KeyUpgradeTypes.FirstOrDefault(x => x.KeyType == keyType);
        }

        public BindableCollection<KeyUpgradeType> KeyUpgradeTypes {
            get { return _keyUpgradeTypes; }
            set { _keyUpgradeTypes = value; NotifyOfPropertyChange(()=>KeyUpgradeTypes); }
        }
        public KeyUpgradeType SelectedKeyUpgradeType {
            get { return _selectedKeyUpgradeType; }
            set {
                _selectedKeyUpgradeType = value; NotifyOfPropertyChange(() => SelectedKeyUpgradeType);
                // Recomputed on every selection; this is the only place where _flipKeyType
                // changes.
                _flipKeyType = value.KeyType != _inpKeyType;
                if (_flipKeyType) {
                    string s1 = _inpKeyType == PROT_TYPE.Standalone
                                                   ? "Changing Key Type from STANDALONE to NETWORK"
                                                   : "Changing Key Type from NETWORK to STANDALONE";
                    // Format replaces every {0} with Environment.NewLine.
                    string s2 = ".{0}{0}When you hit Upgrade,{0} ALL AUTHORIZED PROGRAMS will be CLEARED."
                                          + "{0}THIS OPERATION CANNOT BE REVERSED.";
                    ErrorMsg = s1 + Format(s2, Environment.NewLine);
                } else ErrorMsg = Empty;
            }
        }

        public override void DoOperation()
        {
            // Keeps the current type unless a flip was chosen; for example, Standalone plus a flip
            // becomes ReprogramToNetwork.
            _operationProtectType = _inpKeyType;

            if (_flipKeyType) {
                switch (_inpKeyType) {
                    case PROT_TYPE.Standalone: { _operationProtectType = PROT_TYPE.ReprogramToNetwork; break; }
                    case PROT_TYPE.Network:    { _operationProtectType = PROT_TYPE.ReprogramToStandalone; break; }
                }
            }

            // The state is set before the request is queued, so its response is routed to
            // passwordDecrypted.
            _upgradeOp = eInSentinelOp.DecryptPassword;
            // Dashes are removed before sending; for example, "12-34-56" becomes "123456".
            string pwdNoDashes = RUSPassword.Replace("-",Empty);
            App.Sentinel.AddRequest(SentinelRequest.Password(pwdNoDashes, _prod, _keyID, _operationProtectType));
        }

        public void Handle(SentinelResponse resp)
        {
            // Every SentinelResponse published on the aggregator is routed here by _upgradeOp
            // alone. While _upgradeOp is still Unknown, a response does nothing.
            SentinelOpComplete(resp);
        }

        public override void SentinelOpComplete(SentinelResponse resp)
        {
            switch (_upgradeOp) {
                case eInSentinelOp.DecryptPassword: {
                        passwordDecrypted(resp);
                    break; }

                // Reached only after the first write for a DaldevanFoundation product (its
                // DaldevanFoundation2 slot is the product's own index, as the key has no second
                // Foundation slot); that response is not checked, and the second write follows.
                case eInSentinelOp.UpdateKeyES: {
                        updateKey();
                        break;
                    }

                case eInSentinelOp.UpdateKey: {
                        keyUpdated(resp); 
                        break;
                    }
            }
        }

        public override void BtnClose()
        {
            string s_audit = string.Format("btnClose Key {0} upgrade {1}", _keyID, _prod.ProductName);
            clearStatusBar(loc("BtnClose"), s_audit); 
            base.BtnClose();
        }

        private void passwordDecrypted(SentinelResponse resp)
        {
            // A Success status with ApplVersion 0 means the password decrypted to nothing usable.
            if(resp.Status != PKSTS.Success) ErrorMsg = "No Sentinel Key found. Please connect the Sentinel key.";
            else if (resp.ApplVersion == 0) ErrorMsg = "Invalid Password.";
            else
            {
                // Kept for the SetKey write or writes that follow.
                _operationApplVersion = resp.ApplVersion;

                // DaldevanFoundation needs two writes: DaldevanFoundation2 first, then the product's
                // own index through updateKey. The key has no second Foundation slot, so both write
                // the product's own index and nothing the password did not unlock.
                if(_prod.ApplicationIndex == eApplicationIndex.idDALDEVANFoundation)
                {
                    _upgradeOp = eInSentinelOp.UpdateKeyES;
                    App.Sentinel.AddRequest(SentinelRequest.SetKey(_prod, eApplicationIndex.idDALDEVANFoundation, _operationApplVersion, _keyID, _operationProtectType));
                } else updateKey();
            }
        }
        private void updateKey()
        {
            // The state is set before queuing, so the reply is handled by keyUpdated.
            _upgradeOp = eInSentinelOp.UpdateKey;
            App.Sentinel.AddRequest(SentinelRequest.SetKey(_prod, _prod.ApplicationIndex, _operationApplVersion, _keyID, _operationProtectType));
        }
        private void keyUpdated(SentinelResponse resp)
        {
            switch(resp.Status)
            {
                case PKSTS.UnInstalledUpgradeVer: 
                {
                    ErrorMsg = "Unable to update Sentinel key." + Environment.NewLine + "Only upgrades to program versions greater than the uninstalled version are allowed." + Environment.NewLine + _contactDALDEVAN;
                    break;
                }
                case PKSTS.CurVer_GT_UpgradeVer: 
                {
                    ErrorMsg = "Unable to update Sentinel key." + Environment.NewLine + "The currently authorized program version exceeds the upgrade version.";
                    break;
                }
                case PKSTS.MissingKeyOrDriver:
                {
                    ErrorMsg = "No Sentinel Key found. Please connect the Sentinel key.";
                    break;
                }
                case PKSTS.Success: 
                {
                    // Updated is set before closing; BtnClose then writes the audit entry and
                    // closes through the base class.
                    Updated = true; BtnClose(); 
                    break;
                }
            }                
        }

        private BindableCollection<KeyUpgradeType> _keyUpgradeTypes;
        private KeyUpgradeType _selectedKeyUpgradeType;
        private bool _flipKeyType; 
        private PROT_TYPE _operationProtectType;
        private int _operationApplVersion;
        private eInSentinelOp _upgradeOp = eInSentinelOp.Unknown;
    }
    /// <summary>
    /// Pairs a key type with its enum name for display; for example, PROT_TYPE.Network gives
    /// "Network".
    /// </summary>
    public class KeyUpgradeType
    {
        public PROT_TYPE KeyType { get; }
        public string KeyTypeStr { get; }
        public KeyUpgradeType(PROT_TYPE keyType)
        {
            KeyType = keyType;
            KeyTypeStr = keyType.ToString();
        }
    }
}
