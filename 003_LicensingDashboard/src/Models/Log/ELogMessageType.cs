/*
 * Kinds of log message: normal, error, clear and highlight.
 */
namespace LicensingDashboard.Models.Log {

   public enum eLogMessageType { Normal, Error, Clear, Highlight}
} // namespace
