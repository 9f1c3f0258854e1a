/*
 * Implements IDispatcherHelper without a dispatcher. Both invoke methods run the action at once on
 * the calling thread, and DoEvents and WaitForPriority do nothing.
 */
using System.Windows.Threading;

namespace LicensingDashboard.ViewModels.Helpers
    {
    public class TestDispatcherHelper: IDispatcherHelper
        {
        public void InvokeOnUiThread(System.Action action)
            {
            action.Invoke();
            }

        public void BeginInvokeOnUiThread(System.Action action)
            {
            action.Invoke();
            }

        public void DoEvents()
            {
            }

        public void WaitForPriority(DispatcherPriority priority)
            {
            }
        }
    }
