using System.Windows;
using System.Windows.Controls;
using LicensingDashboard.ViewModels.Key;
using LicensingDashboard.ViewModels.SLS;

namespace LicensingDashboard.Views.SLS
{
    /// <summary>
    /// Interaction logic for SLSView.xaml
    /// </summary>
    public partial class SLSView : UserControl
    {
        public SLSView()
        {
            // Controls are bound by name to the view model through Caliburn.Micro conventions.
            InitializeComponent();
        }

        /// <summary>
        /// A key ID button sits inside a row template, out of reach of the name conventions, so it
        /// passes its own key ID to the view model here.
        /// </summary>
        private void KeyID_OnClick(object sender, RoutedEventArgs e)
        {
            var keyID = (KeyIDViewModel)((FrameworkElement)sender).DataContext;
            SLSViewModel vm = (this.DataContext as SLSViewModel);
            vm?.NavigateToKeyManager(keyID.KeyIDstr);
        }
    }
}
