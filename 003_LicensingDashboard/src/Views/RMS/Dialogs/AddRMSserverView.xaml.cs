using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.RMS.Dialogs
{
    /// <summary>
    ///     Interaction logic for AddRMSserverView.xaml
    /// </summary>
    public partial class AddRMSserverView : MetroWindow
    {
        public AddRMSserverView()
        {
            // Browse, CloseView and Add are bound by x:Name to view-model methods, so XAML names
            // must stay in step.
            InitializeComponent();
        }
    }
}
