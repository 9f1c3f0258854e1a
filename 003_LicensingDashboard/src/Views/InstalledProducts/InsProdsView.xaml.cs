using System.Windows.Controls;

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
    }
}
