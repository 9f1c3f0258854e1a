/*
 * Adorner choices, ranging from none or lite up to dark.
 */
namespace LicensingDashboard.Views.Helpers {
   public enum eDesiredAdorner { None, Lite, Dim, SemiDim, Dark }
}
