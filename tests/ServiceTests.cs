/*
 * Checks the dashboard service's operations against keys written by Reg. Each successful update
 * returns true, and its change is read back from the user hive. A bad request returns false
 * instead of throwing and leaves the type in use as it was.
 */
using Microsoft.Win32;
using WCF_ServiceLib.LicensingDashboard;
using Xunit;
using ZalriVan.RegistryStore;

namespace Tests
{
    [Collection("registry")]
    public class ServiceTests
    {
        /// <summary>
        /// Clear runs before each test, because xUnit creates a new instance for every test.
        /// </summary>
        public ServiceTests() { Reg.Clear(); }

        [Fact]
        public void EachOperationChangesTheRegistryAndReportsIt()
        {
            Reg.LM("proda", "21.0", "Key");
            Reg.CU("proda", "21.0");
            Reg.Servers("old", "x");
            var svc = new RISALicenseDashboard();

            Assert.Equal(eLicenseTypeReg.Key, svc.GetLicenseTypeInUse("proda"));
            // A product with no registry key reports None rather than failing.
            Assert.Equal(eLicenseTypeReg.None, svc.GetLicenseTypeInUse("nosuch"));

            Assert.True(svc.UpdateLicenseType("proda", eLicenseTypeReg.Network));
            Assert.Equal(eLicenseTypeReg.Network, svc.GetLicenseTypeInUse("proda"));
            // The None in the middle is dropped from the stored list.
            Assert.True(svc.UpdateLicenseTypeList("proda", eLicenseTypeReg.Subscription, eLicenseTypeReg.None, eLicenseTypeReg.Key));
            Assert.Equal("Subscription,Key", Registry.CurrentUser.OpenSubKey($@"Software\{Reg.Root}\proda").GetValue("License Type List"));
            Assert.True(svc.UpdateRMSServerList("srv1~srv2"));
            Assert.True(svc.UpdateMostRecentlyUsedRMSserver("srv2"));
            var cu = new RegistryDALDEVAN().HiveCU;
            Assert.Equal(new[] { "srv1", "srv2" }, cu.LS_Query_List);
            Assert.Equal("srv2", cu.LS_Host);

            Assert.False(svc.UpdateLicenseType("nosuch", eLicenseTypeReg.Key));
            Assert.False(svc.UpdateLicenseTypeList("proda", eLicenseTypeReg.Key, eLicenseTypeReg.Key, eLicenseTypeReg.None));
            Assert.False(svc.UpdateRMSServerList("a~a"));
            // The type in use is still Subscription, the first entry of the list set earlier, so
            // none of the three failed calls changed it.
            Assert.Equal(eLicenseTypeReg.Subscription, svc.GetLicenseTypeInUse("proda"));
        }
    }
}
