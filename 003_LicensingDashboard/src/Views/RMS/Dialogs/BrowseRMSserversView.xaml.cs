/*
 * Code-behind for a MahApps Metro window whose constructor only loads the content declared in its
 * XAML.
 */
using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.RMS.Dialogs
{
    /// <summary>
    ///     Interaction logic for BrowseRMSserversView.xaml
    /// </summary>
    public partial class BrowseRMSserversView : MetroWindow
    {
        public BrowseRMSserversView()
        {
            // Builds the XAML-declared controls; any constructor code that touches them must
            // follow this call.
            InitializeComponent();
        }
    }
}
