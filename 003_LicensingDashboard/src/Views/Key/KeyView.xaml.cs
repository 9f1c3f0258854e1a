using System.Windows;
using System.Windows.Controls;
using LicensingDashboard.Models.Sentinel.USB;
using LicensingDashboard.ViewModels.Key;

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

        // The view model owns the selection: replacing KeyList clears the ListBox's selection,
        // which must not reach SelectedKey, so only a newly selected key is handed on.
        private void KeyList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeyViewModel vm = (this.DataContext as KeyViewModel);
            if (vm != null && e.AddedItems.Count > 0)
                vm.SelectedKey = (USBKey)e.AddedItems[0];
        }

        // Conventions don't reach inside the product rows, so their buttons hand their row to the
        // view model here.
        private void BtnRemove_OnClick(object sender, RoutedEventArgs e)
        {
            KeyViewModel vm = (this.DataContext as KeyViewModel);
            vm?.Remove((USBProduct)((FrameworkElement)sender).DataContext);
        }

        private void BtnUpgrade_OnClick(object sender, RoutedEventArgs e)
        {
            KeyViewModel vm = (this.DataContext as KeyViewModel);
            vm?.Upgrade((USBProduct)((FrameworkElement)sender).DataContext);
        }
    }
}
