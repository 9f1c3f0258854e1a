/*
 * Backs the log window. It listens to App.Trace's log-to-file event and keeps every message in a
 * bindable list, newest first. The window attaches itself through IViewAware so that Close can
 * shut it. Copy places the whole list on the clipboard as text, and Color toggles whether incoming
 * messages are re-typed as Highlight.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using LicensingDashboard.Models.Log;

namespace LicensingDashboard.ViewModels.Misc
    {
    public class LogViewModel : PropertyChangedBase, IViewAware
        {
        private BindableCollection<LogMessage> _messageLog;
        private bool _colorize = false;
        private Window _theView;

        public LogViewModel()
            {
            MessageList = new BindableCollection<LogMessage>();

            // Messages are inserted at index 0 so the list shows the newest first. While
            // colorizing is on, each message's own type is overwritten with Highlight before it is
            // added.
            App.Trace.LogToFileMessage += (msg) =>
            {
                if (_colorize) msg.MessageType = eLogMessageType.Highlight;
                MessageList.Insert(0, msg);
            };

            }

        public BindableCollection<LogMessage> MessageList
            {
            get
                {
                return _messageLog;
                }
            set
                {
                if (_messageLog != value)
                    {
                    _messageLog = value;
                    NotifyOfPropertyChange(() => MessageList);
                    }
                }
            }

        public void Close()
            {
            // Requires that AttachView has received a Window; otherwise _theView is null here.
            _theView.Close();
            }

        public void Copy()
            {
            string dtFmt = "dd-MMM-yyyy HH:mm:ss";
            // Each line is the message time as day-month-year hours:minutes:seconds, a space, then
            // the text. Lines are joined with the platform newline in list order, newest first.
            List<string> s = MessageList.Select(x => x.MsgDT.ToString(dtFmt) + " " + x.MessageStr).ToList();
            string result = string.Join(System.Environment.NewLine, s);
            Clipboard.SetText(result);
            }

        public void Color()
            {
            _colorize = !_colorize;
            }

        #region IViewAware
        public void AttachView(object view, object context = null)
            {
            // Keeps the view only if it is a Window; any other view stores null.
            _theView = view as Window;
            }

        public object GetView(object context = null)
            {
            return _theView;
            }
        public event System.EventHandler<ViewAttachedEventArgs> ViewAttached;
        #endregion
        }
    }
