// Stand-in for Caliburn.Micro 3.x (not served here): the change-notifying base of the models and
// view models. No WPF type: the event is raised on the UI thread through Execute, which App sets.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Takes the property as <c>() => Name</c>.</summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>Raises PropertyChanged on the UI thread and returns when it has run.</summary>
        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            Execute.OnUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }
    }
}
