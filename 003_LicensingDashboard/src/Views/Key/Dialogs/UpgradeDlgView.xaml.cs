using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.Key.Dialogs
{
    /// <summary>
    ///     Interaction logic for UpgradeDlgView.xaml
    /// </summary>
    public partial class UpgradeDlgView : MetroWindow
    {
        public UpgradeDlgView()
        {
            // BtnClose, DoOperation and RUSPassword bind by name to the view model.
            InitializeComponent();
        }
    }
}
