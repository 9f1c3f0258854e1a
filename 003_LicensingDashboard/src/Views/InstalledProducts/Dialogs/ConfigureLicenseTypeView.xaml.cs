using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.InstalledProducts.Dialogs
{
    /// <summary>
    ///     Interaction logic for ConfigureLicenseTypeView.xaml
    /// </summary>
    public partial class ConfigureLicenseTypeView : MetroWindow
    {
        public ConfigureLicenseTypeView()
        {
            // Cancel and Ok are bound by name to view-model methods.
            InitializeComponent();
        }
    }
}
