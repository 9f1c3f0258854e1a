using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Caliburn.Micro;

namespace LicensingDashboard.ViewModels
    {
    /// <summary>
    /// Base of the screen and dialog view models: the Window the view model is shown in, whether
    /// its screen is the selected one, and the status bar and trace helpers.
    /// </summary>
    public class ViewModelBase : PropertyChangedBase, IViewAware
        {
        /// <summary>
        /// Null until the WindowManager attaches the Window this view model is shown in.
        /// </summary>
        protected Window _theView;

        public bool IsSelected
            {
            get { return _isSelected; }
            set
                {
                if (_isSelected != value)
                    {
                    _isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                    }
                }
            }
        private bool _isSelected;

        protected string loc([CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
            {
            return $"{GetType().Name}.{memberName}, line {sourceLineNumber}";
            }

        protected void clearStatusBar(string loc, string audit)
            {
            App.Display.Clear();
            App.TraceLog(loc, audit);
            }

        protected void showStatusInfo(string msg)
            {
            App.Display.Info(msg);
            }

        protected void showStatusError(string msg)
            {
            App.Display.Err(msg);
            }

        #region IViewAware
        public void AttachView(object view, object context = null)
            {
            _theView = view as Window;
            }

        public object GetView(object context = null)
            {
            return _theView;
            }
        public event EventHandler<ViewAttachedEventArgs> ViewAttached;
        #endregion
        }
    }
