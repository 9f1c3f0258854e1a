using System.Windows.Controls;

namespace LicensingDashboard.Views.Tools
{
    /// <summary>
    /// Interaction logic for ToolsView.xaml
    /// </summary>
    public partial class ToolsView : UserControl
    {
        public ToolsView()
        {
            // Controls are bound by name to the view model through Caliburn.Micro conventions.
            InitializeComponent();
        }
    }
}
