/*
 * Shows the WPF wait cursor for the life of a using block. The constructor saves the current
 * override cursor and sets Wait, and Dispose puts the saved cursor back, so nested instances
 * restore in reverse order.
 */
using System;
using System.Windows.Input;

namespace LicensingDashboard.ViewModels.Helpers
    {
    public class WaitCursor : IDisposable
        {
        private readonly Cursor _previousCursor;

        public WaitCursor()
            {
            _previousCursor = Mouse.OverrideCursor;

            Mouse.OverrideCursor = Cursors.Wait;
            }

        public void Dispose()
            {
            Mouse.OverrideCursor = _previousCursor;
            }
        }
    }
