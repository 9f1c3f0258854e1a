// Stand-in for the vendor's licensing service (the Windows service that hosts the dashboard's pipe):
// hosts 002's RISALicenseDashboard at Constants.BaseAddress over a named pipe until Enter is pressed.
using System;
using System.ServiceModel;
using WCF_ServiceLib.LicensingDashboard;

namespace LicensingServiceHost
{
    static class Program
    {
        static void Main()
        {
            using (var host = new ServiceHost(typeof(RISALicenseDashboard), new Uri(Constants.BaseAddress)))
            {
                host.AddServiceEndpoint(typeof(IRISALicenseDashboard), new NetNamedPipeBinding(), "");
                host.Open();
                Console.WriteLine("Licensing service listening at " + Constants.BaseAddress + "; press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
