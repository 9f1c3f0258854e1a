using System.Windows;
using System.Windows.Controls;
using LicensingDashboard.ViewModels.InstalledProducts;
using LicensingDashboard.ViewModels.InstalledProducts.Dialogs;

namespace LicensingDashboard.Views.InstalledProducts.Dialogs
{
    /// <summary>
    /// Interaction logic for KeyDetailsView.xaml
    /// </summary>
    public partial class KeyDetailsView : UserControl
    {
        public KeyDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each key row's button hands its own key to the view model.
        /// </summary>
        private void BtnConfigureKey_OnClick(object sender, RoutedEventArgs e)
        {
            KeyDetailsViewModel vm = (this.DataContext as KeyDetailsViewModel);
            vm?.ConfigureKey((LicenseTypeKeyViewModel)((FrameworkElement)sender).DataContext);
        }
    }
}
