using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.SLS.Login
{
    /// <summary>
    ///     Interaction logic for SLSCompaniesView.xaml
    /// </summary>
    public partial class SLSCompaniesView : MetroWindow
    {
        public SLSCompaniesView()
        {
            // InitializeComponent loads the XAML. Caliburn.Micro binds the Find and Accept buttons
            // by x:Name to view-model methods of the same name, so renaming either breaks that
            // link.
            InitializeComponent();
        }
    }
}
