// Stand-in for Caliburn.Micro 3.x (not served here): a view model that is told its view. The window
// manager calls AttachView with the Window it shows (for a popup, the popup's view).
using System;

namespace Caliburn.Micro
{
    public interface IViewAware
    {
        void AttachView(object view, object context = null);
        object GetView(object context = null);
        event EventHandler<ViewAttachedEventArgs> ViewAttached;
    }

    public class ViewAttachedEventArgs : EventArgs
    {
        public object View { get; set; }
        public object Context { get; set; }
    }
}
