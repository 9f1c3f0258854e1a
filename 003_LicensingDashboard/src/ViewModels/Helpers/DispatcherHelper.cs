using System;
using System.Windows;
using System.Windows.Threading;

namespace LicensingDashboard.ViewModels.Helpers
    {
    /// <summary>
    /// Runs actions on the WPF application's UI dispatcher. BeginInvokeOnUiThread posts the action
    /// and returns at once; InvokeOnUiThread waits until it has run.
    /// </summary>
    public class DispatcherHelper : IDispatcherHelper
        {
        public void InvokeOnUiThread(Action action)
            {
            Application.Current.Dispatcher.Invoke(action);
            }

        public void BeginInvokeOnUiThread(Action action)
            {
            Application.Current.Dispatcher.BeginInvoke(action);
            }

        public void DoEvents()
            {
            WaitForPriority(DispatcherPriority.Normal);
            }

        public void WaitForPriority(DispatcherPriority priority)
            {
            Application.Current.Dispatcher.Invoke(new Action(() => { }), priority);
            }
        }
    }
