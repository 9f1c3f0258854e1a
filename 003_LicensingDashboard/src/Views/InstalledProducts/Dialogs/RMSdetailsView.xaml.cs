using System.Windows.Controls;

namespace LicensingDashboard.Views.InstalledProducts.Dialogs
{
    /// <summary>
    /// Interaction logic for RMSdetailsView.xaml
    /// </summary>
    public partial class RMSdetailsView : UserControl
    {
        public RMSdetailsView()
        {
            // ConfigureRMS is bound by name to the view-model method.
            InitializeComponent();
        }
    }
}
