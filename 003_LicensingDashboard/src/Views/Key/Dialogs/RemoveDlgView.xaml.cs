using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.Key.Dialogs
{
    /// <summary>
    ///     Interaction logic for RemoveDlgView.xaml
    /// </summary>
    public partial class RemoveDlgView : MetroWindow
    {
        public RemoveDlgView()
        {
            // BtnClose, DoOperation and RUSPassword bind by name to the view model.
            InitializeComponent();
        }
    }
}
