using System;
using System.Windows.Threading;

namespace LicensingDashboard.ViewModels.Helpers {

   /// <summary>
   /// Wraps the UI thread dispatcher so view models can run work on it.
   /// </summary>
   public interface IDispatcherHelper {
      /// <summary>Executes the action on UI thread, waiting to return until it completes</summary>
      void InvokeOnUiThread(Action action);


      /// <summary>Executes the action on UI Tread, scheduled</summary>
      void BeginInvokeOnUiThread(Action action);


      /// <summary>Executes any events waiting on Normal priority queue, but skips background stuff
      /// in queue. Useful when events are posted to queue that can happen later and should not
      /// be a priority</summary>
      void DoEvents();


      /// <summary>Executes the current Primary Dispatcher frame and any pending events at the 
      /// specified priority. Useful to wait until all events at priority are complete.</summary>
      void WaitForPriority(DispatcherPriority priority);
   }

}  // namespace
