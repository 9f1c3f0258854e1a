// Stand-in for Caliburn.Micro 3.x (not served here): the UI-thread hook. It touches no WPF type, so
// the aggregator, PropertyChangedBase and BindableCollection, which use it, load under Mono.
// App sets it at start-up to its Dispatcher:
//     Execute.InitializeWithDispatcher(Dispatcher.Invoke, a => Dispatcher.BeginInvoke(a));
// Until then (and in tests) both run the action at once on the calling thread.
using System;

namespace Caliburn.Micro
{
    public static class Execute
    {
        /// <summary>Runs an action on the UI thread and returns when it has run.</summary>
        internal static Action<Action> OnUIThread = action => action();

        /// <summary>Queues an action on the UI thread and returns at once.</summary>
        internal static Action<Action> BeginOnUIThread = action => action();

        public static void InitializeWithDispatcher(Action<Action> onUIThread, Action<Action> beginOnUIThread)
        {
            OnUIThread = onUIThread;
            BeginOnUIThread = beginOnUIThread;
        }
    }
}
