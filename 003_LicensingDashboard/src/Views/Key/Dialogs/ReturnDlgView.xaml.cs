using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.Key.Dialogs
{
    /// <summary>
    ///     Interaction logic for ReturnDlgView.xaml
    /// </summary>
    public partial class ReturnDlgView : MetroWindow
    {
        public ReturnDlgView()
        {
            // BtnClose and CopyToClipboard bind by name to view-model methods.
            InitializeComponent();
        }
    }
}
