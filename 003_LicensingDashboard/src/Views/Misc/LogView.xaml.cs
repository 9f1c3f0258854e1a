using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.Misc
{
    /// <summary>
    ///     Interaction logic for LogView.xaml
    /// </summary>
    public partial class LogView : MetroWindow
    {
        public LogView()
        {
            // Loads the XAML; this window declares no named elements.
            InitializeComponent();
        }
    }
}
