using System.Windows;
using System.Windows.Controls;
using LicensingDashboard.ViewModels;
using LicensingDashboard.Views.Helpers;
using MahApps.Metro.Controls;

namespace LicensingDashboard.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : MetroWindow
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dims the window under a dialog; None removes the overlay, and with it the block on
        /// clicks.
        /// </summary>
        public void Hide_or_unHide_the_screen(eDesiredAdorner adorner)
        {
            switch (adorner)
            {
                case eDesiredAdorner.Lite:
                    adornerOverlay.Opacity = 0.15;
                    break;
                case eDesiredAdorner.Dim:
                    adornerOverlay.Opacity = 0.3;
                    break;
                case eDesiredAdorner.SemiDim:
                    adornerOverlay.Opacity = 0.5;
                    break;
                case eDesiredAdorner.Dark:
                    adornerOverlay.Opacity = 0.8;
                    break;
            }
            adornerOverlay.Visibility = adorner == eDesiredAdorner.None ? Visibility.Collapsed : Visibility.Visible;
        }

        private void MainView_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = (this.DataContext as MainViewModel);
            if (vm != null) Hide_or_unHide_the_screen(vm.DesiredAdorner);
        }

        private void MainView_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MainViewModel vm = (this.DataContext as MainViewModel);
            vm?.ViewClosing();
        }

        /// <summary>
        /// Each screen button's Tag is its index in MainViewModel's screens.
        /// </summary>
        private void ScreenButton_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = (this.DataContext as MainViewModel);
            vm?.SelectViewModelIndex(int.Parse((string)((Button)sender).Tag));
        }
    }
}
