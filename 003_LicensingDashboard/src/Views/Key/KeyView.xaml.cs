using System.Windows.Controls;

namespace LicensingDashboard.Views.Key
{
    /// <summary>
    /// Interaction logic for KeyView.xaml
    /// </summary>
    public partial class KeyView : UserControl
    {
        public KeyView()
        {
            // Controls are bound by name to the view model through Caliburn.Micro conventions.
            InitializeComponent();
        }
    }
}
