/*
 * Fetches and shows the return code for a product on a key. The constructor subscribes first and
 * then sends a GetReturnCode request, and the reply arriving through Handle is formatted into
 * ReturnCode. CopyToClipboard puts the code on the clipboard, sets Updated and closes, which is
 * how the caller knows to report it.
 */
using System.Text;
using System.Windows;
using Caliburn.Micro;
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel;
using LicensingDashboard.Models.Sentinel.USB;

namespace LicensingDashboard.ViewModels.Key.Dialogs
{
    public class ReturnDlgViewModel : KeyBaseDlgViewModel,
        IHandle<SentinelResponse>
    {
        private string _returnCode;

        public ReturnDlgViewModel(IEventAggregator evtAgg, USBProduct prod, uint keyID)
        {
            evtAgg.Subscribe(this);
            _prod = prod;
            _keyID = keyID;
            App.Sentinel.AddRequest(SentinelRequest.GetReturnCode(_prod, keyID));

            DialogTitle = _prod.ProductName + " " + _prod.ProductVersionStr2 + " Return Code:";
        }

        public void Handle(SentinelResponse resp)
        {
            SentinelOpComplete(resp);
        }

        public override void SentinelOpComplete(SentinelResponse resp)
        {
            // A failed reply is ignored, which leaves ReturnCode null so CanCopyToClipboard stays
            // false.
            if (resp.Status != PKEY_Wrapper.PKSTS.Success)
                return;

            ReturnCode = PKEY_Wrapper.FormatRawRUS(new StringBuilder(resp.ReturnCode));
        }

        public string ReturnCode
        {
            get { return _returnCode; }
            set
            {
                if (_returnCode == value)
                    return;
                _returnCode = value;
                NotifyOfPropertyChange(() => ReturnCode);
                // Copy availability depends on ReturnCode, so it is announced along with it.
                NotifyOfPropertyChange(() => CanCopyToClipboard);
            }
        }

        /// <summary>
        /// Copy is enabled once a return code has arrived; until then there is nothing to copy.
        /// </summary>
        public bool CanCopyToClipboard => !string.IsNullOrEmpty(ReturnCode);

        public override void BtnClose()
        {
            clearStatusBar(loc("BtnClose", 50), string.Format("btnClose Key {0} return {1}", _keyID, _prod.ProductName));
            base.BtnClose();
        }

        public void CopyToClipboard()
        {
            Clipboard.SetText(ReturnCode);
            // KeyViewModel reads the code back from the clipboard when Updated is true, so the
            // copy must happen before Updated is set and the dialog closes.
            Updated = true;
            BtnClose();
        }
    }
}
