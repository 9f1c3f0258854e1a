using System;
using System.Windows.Input;

namespace LicensingDashboard.ViewModels.Helpers
    {
    /// <summary>
    /// A command that runs the given action. It is always executable.
    /// </summary>
    public class DelegateCommand : ICommand
        {
        private readonly Action _action;

        public DelegateCommand(Action action)
            {
            _action = action;
            }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
            {
            return true;
            }

        public void Execute(object parameter)
            {
            _action();
            }
        }
    }
