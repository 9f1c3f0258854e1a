using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace LicensingDashboard.Views.Helpers {
   public static class UIHelpers {
      /// <summary>
      /// The popups open now: each open Popup hosts its content in a presentation source of its
      /// own, whose root visual has the Popup as its parent.
      /// </summary>
      public static IEnumerable<Popup> GetOpenPopups() {
         return PresentationSource.CurrentSources.OfType<PresentationSource>()
            .Select(source => source.RootVisual)
            .OfType<FrameworkElement>()
            .Select(root => root.Parent)
            .OfType<Popup>()
            .Where(popup => popup.IsOpen);
      }
   }
}
