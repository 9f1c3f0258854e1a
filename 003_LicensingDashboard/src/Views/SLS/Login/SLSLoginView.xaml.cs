using System.Windows.Input;
using LicensingDashboard.ViewModels.SLS.Login;
using MahApps.Metro.Controls;

namespace LicensingDashboard.Views.SLS.Login
{
    /// <summary>
    ///     Interaction logic for SLSLoginView.xaml
    /// </summary>
    public partial class SLSLoginView : MetroWindow
    {
        public SLSLoginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sign-in from the keyboard: Enter in the password box calls the view model directly,
        /// since the box has no x:Name for Caliburn.Micro to bind.
        /// </summary>
        private void PasswordBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Every key other than Return passes through untouched, so typing still works.
            if (e.Key != System.Windows.Input.Key.Return) return;
            // The view model arrives through DataContext, which is set when the window is shown.
            var viewModel = DataContext as SLSLoginViewModel;
            viewModel.UserHitReturnToPassword();
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change is copied into the view model.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = DataContext as SLSLoginViewModel;
            viewModel.Password = ((System.Windows.Controls.PasswordBox)sender).Password;
        }
    }
}
