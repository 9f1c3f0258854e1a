using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LicensingDashboard.ViewModels.InstalledProducts;

namespace LicensingDashboard.Views.InstalledProducts
{
    /// <summary>
    /// Interaction logic for InsProdsView.xaml
    /// </summary>
    public partial class InsProdsView : UserControl
    {
        public InsProdsView()
        {
            // Controls are bound by name to the view model through Caliburn.Micro conventions.
            InitializeComponent();
        }

        /// <summary>
        /// Row buttons sit in data templates, so they reach their product row through DataContext.
        /// </summary>
        private void BtnConfigure_OnClick(object sender, RoutedEventArgs e)
        {
            ProductViewModel vm = (((FrameworkElement)sender).DataContext as ProductViewModel);
            vm?.Configure();
        }

        /// <summary>
        /// The toggle's DataContext is its license-type row and its Tag the product row; the popup
        /// unchecks the toggle when it closes, so only the checking click opens it.
        /// </summary>
        private void TglKeyDetails_OnClick(object sender, RoutedEventArgs e)
        {
            var toggle = (ToggleButton)sender;
            if (toggle.IsChecked != true) return;
            LicenseTypeViewModel lt = (toggle.DataContext as LicenseTypeViewModel);
            lt?.ShowKeyDetails(toggle, toggle.Tag as ProductViewModel, null, null);
        }

        private void TglRMSDetails_OnClick(object sender, RoutedEventArgs e)
        {
            var toggle = (ToggleButton)sender;
            if (toggle.IsChecked != true) return;
            LicenseTypeViewModel lt = (toggle.DataContext as LicenseTypeViewModel);
            lt?.ShowRMSDetails(toggle, toggle.Tag as ProductViewModel, null, null);
        }
    }
}
