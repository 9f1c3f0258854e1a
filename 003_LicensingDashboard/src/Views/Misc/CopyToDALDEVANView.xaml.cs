/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace LicensingDashboard.Views.Misc
{
    /// <summary>
    /// Interaction logic for CopyToDALDEVANView.xaml
    /// </summary>
    public partial class CopyToDALDEVANView : UserControl
    {
        public CopyToDALDEVANView()
        {
            InitializeComponent();

        }

        
    }
}
