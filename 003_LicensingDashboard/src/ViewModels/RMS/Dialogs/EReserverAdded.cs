/*
 * How an RMS server was added, and the state of server browsing.
 */
namespace LicensingDashboard.ViewModels.RMS.Dialogs {
   public enum eRMSserverAdded { None, AddedFromUI, AddedFromNetworkProbe }
   public enum eBrowseRMS { ProbingNetwork, NoServersFound, ServersFound }
}
