using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.RMS.Dialogs
{
    /// <summary>
    ///     Interaction logic for SaveChangesView.xaml
    /// </summary>
    public partial class SaveChangesView : MetroWindow
    {
        public SaveChangesView()
        {
            // Cancel and Save are bound by name to view-model methods.
            InitializeComponent();
        }
    }
}
