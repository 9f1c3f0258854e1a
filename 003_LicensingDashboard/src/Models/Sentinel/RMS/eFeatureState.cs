/*
 * Progress of a feature request: none, requested, error or success.
 */
namespace LicensingDashboard.Models.Sentinel.RMS {

   public enum eFeatureState { None, Requested, Error, Success }
} // namespace
