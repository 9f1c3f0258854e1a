/*
 * Tests the dashboard models. Request files are written, read back, translated and applied to the
 * registry. Products are found from the name each source uses, and their multiple-licence-type
 * support is checked. The RMS server list is built from a host and a query list, and a server's
 * licence total is checked across clones. A USB product row's version survives being cleared and
 * refreshed. The request-file tests share registry state, so they clear it first and run in a
 * named collection.
 */
using LicensingDashboard.Models.LicenseService;
using LicensingDashboard.Models.Product.Identity;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;
using Microsoft.Win32;
using System;
using System.Linq;
using Xunit;
using ZalriVan;
using ZalriVan.RegistryStore;

namespace Tests
{
    /// <summary>
    /// xUnit runs test classes of one collection one after another, so tests that write the
    /// registry do not overlap.
    /// </summary>
    [Collection("registry")]
    public class RequestFileTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Reg.Clear runs before every test in this
        /// class.
        /// </summary>
        public RequestFileTests() { Reg.Clear(); }

        /// <summary>What LicenseServiceLocal writes before it relaunches elevated, and what App then reads and applies.</summary>
        static LicenseServiceResponse roundTrip(Action<LicensingDashboardRequest> store)
        {
            // Every round trip starts from the same signed-in user and company key "CK1", and
            // store adds the request itself.
            var dr = new LicensingDashboardRequest("secret-token", "{}", "user", "CK1");
            store(dr);
            dr.SerializeToFile();
            // Item1 is the XML text that was read and Item2 the request built from it.
            var xmlAndRequest = LicensingDashboardRequest.DeserializeFromFile(LicensingDashboardRequest.SerializationFileName);
            // Masking the SLSUser_AuthToken element must remove the token from the text, so a
            // logged copy of the XML does not show it.
            Assert.DoesNotContain("secret-token", LicensingDashboardRequest.ReplaceXmlData(xmlAndRequest.Item1, "SLSUser_AuthToken", "***"));
            var back = xmlAndRequest.Item2;
            Assert.True(back.SLSUser_LoggedIn);
            Assert.Equal("CK1", back.SLSCompany_Key);
            // For a go-to request this returns null, as the last check of the test shows.
            return LicenseServiceLocal.ApplyToRegistry(back);
        }

        [Fact]
        public void ARequestFileIsReadBackTranslatedAndAppliedToTheRegistry()
        {
            Reg.LM("proda", "21.0", "Key");
            Reg.CU("proda", "21.0");
            Reg.Servers("old", "x");

            // The request's eLicenseType.Network becomes eLicenseTypeReg.Network. It is stored as
            // the text "Network" under the machine hive.
            var resp = roundTrip(dr => dr.Store_UpdateLicenseTypeInfo("proda", eLicenseType.Network));
            Assert.Equal(eLicenseResp.OK, resp.Response);
            Assert.Equal(eLicenseRqst.UpdateLicenseType, resp.Rqst.RqstType);
            Assert.Equal(("proda", eLicenseTypeReg.Network), (resp.Rqst.ProductName, resp.Rqst.LicType));
            Assert.Equal("Network", Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{Reg.Root}\proda").GetValue("License Type"));

            // None is dropped from the list. The other two keep their order, joined by a comma
            // under the user hive: "Subscription,Key".
            resp = roundTrip(dr => dr.Store_UpdateLicenseTypeListInfo("proda", eLicenseType.Subscription, eLicenseType.None, eLicenseType.Key));
            Assert.True(resp.IsOK);
            Assert.Equal(new[] { eLicenseTypeReg.Subscription, eLicenseTypeReg.Key }, resp.Rqst.LicTypeList.ToArray());
            Assert.Equal("Subscription,Key", Registry.CurrentUser.OpenSubKey($@"Software\{Reg.Root}\proda").GetValue("License Type List"));

            // The request keeps the names tilde-joined, and reading the user hive back splits them
            // into two names.
            resp = roundTrip(dr => dr.Store_UpdateServerListInfo("srv1~srv2"));
            Assert.True(resp.IsOK);
            Assert.Equal((eLicenseRqst.UpdateRMSserverList, "srv1~srv2"), (resp.Rqst.RqstType, resp.Rqst.RMSserverNamesList));
            Assert.Equal(new[] { "srv1", "srv2" }, new RegistryDALDEVAN().HiveCU.LS_Query_List);

            // A product the registry does not hold gives UpdateFailed rather than an exception.
            resp = roundTrip(dr => dr.Store_UpdateLicenseTypeInfo("nosuch", eLicenseType.Key));
            Assert.Equal(eLicenseResp.UpdateFailed, resp.Response);

            // A ServerBrowser go-to applies nothing and returns null. Translating a
            // ChangeLicenseType go-to from a fresh request throws instead.
            Assert.Null(roundTrip(dr => dr.Store_GoToFunctionInfo(eGoToFunctionID.ServerBrowser)));
            var goTo = new LicensingDashboardRequest();
            goTo.Store_GoToFunctionInfo(eGoToFunctionID.ChangeLicenseType);
            Assert.Throws<ArgumentOutOfRangeException>(() => LicenseServiceRequest.TranslateLicenseDashboardRequest(goTo));
        }
    }

    public class ProductIdentityTests
    {
        [Fact]
        public void NamesFromEachSourceFindTheirProduct()
        {
            // Each lookup takes the name as that source spells it: registry name, RMS feature, USB
            // feature, SLS id. An unknown name gives null.
            Assert.Equal("BR", AllProducts.GetProductFromRegistryName("ADAPT-Builder RC.NET").Abbrev2);
            Assert.Equal("ES", AllProducts.GetProductFromRMSfeatureName("DALDEVANFloorES").Abbrev2);
            Assert.Equal("BF", AllProducts.GetProductFromUSBfeatureName("ADAPT-Builder Foundation").Abbrev2);
            Assert.Equal("DALDEVAN-3D", AllProducts.GetProductFromSLSid("3D").Name);
            Assert.Null(AllProducts.GetProductFromRMSfeatureName("Unknown"));
            Assert.True(AllProducts.GetProductFromName("DALDEVANFloor ES").IsInFamily(eProductFamily.DALDEVANFloor));
        }

        [Fact]
        public void MultipleLicenseTypesDependOnProductAndVersion()
        {
            // Looks a product up by its SLS id, which is the same two letters as Abbrev2.
            ProductIdentity p(string abbrev2) => AllProducts.GetProductFromSLSid(abbrev2);
            // 3D supports several types from 18.0, so 17.9 fails.
            Assert.True(p("3D").SupportsMultipleLicenseTypes("18.0"));
            Assert.False(p("3D").SupportsMultipleLicenseTypes("17.9"));
            // For CN the third part of the version decides: 11.0.3 passes, 11.0.2 fails.
            Assert.True(p("CN").SupportsMultipleLicenseTypes("11.0.3"));
            Assert.False(p("CN").SupportsMultipleLicenseTypes("11.0.2"));
            Assert.True(p("PT").SupportsMultipleLicenseTypes("1.0"));
            // RB never supports several types, even at 30.0, and an empty version gives false.
            Assert.False(p("RB").SupportsMultipleLicenseTypes("30.0"));
            Assert.False(p("2D").SupportsMultipleLicenseTypes(""));
            // SE is subscription-only: it cannot change type and never supports several, whatever
            // the version.
            Assert.False(p("SE").CanChangeLicenseType);
            Assert.True(p("SE").IsSubscriptionLicenseOnly);
            Assert.False(p("SE").SupportsMultipleLicenseTypes("99.0"));
        }
    }

    public class ServerListTests
    {
        /// <summary>The registry's server settings as ProductView gives them.</summary>
        class ServerSettings : IProductView
        {
            /// <summary>
            /// Only the host and query list reach the server list. The other members do nothing.
            /// </summary>
            public string Host, QueryList;
            public string GetLSHost() => Host;
            public string GetLSQueryList() => QueryList;
            public void Refresh() { }
            public int IsProductInstalled(string productName) => 0;
            public bool AnyProductsInstalled() => false;
            public void UpdateLicenseTypeList3(string productName, eLicenseTypeReg licType1, eLicenseTypeReg licType2, eLicenseTypeReg licType3) { }
            public void UpdateLicenseType(string productName, eLicenseTypeReg licType) { }
            public void Update_LS_Host(string lsHostName) { }
            public void Update_LS_QueryList(string qryListStr) { }
            public void ToConsole() { }
        }

        [Fact]
        public void TheLastUsedServerJoinsThePreferredListOnce()
        {
            // The last-used host srv2 is already in the query list "srv1~srv2", so it appears only
            // once.
            var servers = new ServerListRMS(new Caliburn.Micro.EventAggregator(), new ServerSettings { Host = "srv2", QueryList = "srv1~srv2" });
            Assert.Equal(new[] { "srv1", "srv2" }, servers.AllServers.Select(x => x.ServerName));
            Assert.Equal("srv2", servers.ServerLastUsedName);
            Assert.Equal(new[] { "srv1", "srv2" }, servers.PreferredServerNames);

            // Host srv9 is not in the list. AllServers puts it first (srv9, srv1), while the
            // preferred-or-recent list puts the preferred names first (srv1, srv9).
            servers.RefreshFromRegistry(new ServerSettings { Host = "srv9", QueryList = "srv1" });
            Assert.Equal(new[] { "srv9", "srv1" }, servers.AllServers.Select(x => x.ServerName));
            Assert.Equal(new[] { "srv1" }, servers.PreferredServerNames);
            Assert.Equal(new[] { "srv1", "srv9" }, servers.PreferredOrMostRecent_ServerList.Select(x => x.ServerName));

            // A null host and an empty query list leave no servers.
            servers.RefreshFromRegistry(new ServerSettings { Host = null, QueryList = "" });
            Assert.Empty(servers.AllServers);

            // A server's clones, whole or for one product, keep its licence total.
            var server = ServerRMS.CreatePreferredServer(1, "srv1");
            var feats = new RMS_WrapperLib.RMSServerFeatures { SetServerStatus = RMS_WrapperLib.eSetServerStatus.Success, GetFeaturesStatus = RMS_WrapperLib.eGetFeaturesStatus.Success };
            feats.FeatureList.Add(new RMS_WrapperLib.RMSFeature("DALDEVANFloorES", "5.0") { TotalLicenses = 3 });
            feats.FeatureList.Add(new RMS_WrapperLib.RMSFeature("Unknown", "1.0") { TotalLicenses = 2 });
            server.SetFeatures(feats);
            // The total counts the unknown feature too: 3 + 2 = 5.
            Assert.Equal("5", server.TotalLicensesStr);
            Assert.Equal(("5", 2), (server.Clone().TotalLicensesStr, server.Clone().FeaturesAsIs.Count));
            // The ES clone keeps only the ES feature, yet its total stays 5.
            Assert.Equal(("5", 1), (server.Clone("ES").TotalLicensesStr, server.Clone("ES").FeaturesAsIs.Count));
        }
    }

    public class USBProductTests
    {
        [Fact]
        public void AClearedRowShowsItsVersionAgainWhenRefreshedWithTheSameVersion()
        {
            // ProductVersion10 is in tenths: 201 shows as "20.1".
            var product = new USBProduct(ClientProgramKeyLib.eApplicationIndex.idDALDEVAN3D, "DALDEVAN-3D") { ProductVersion10 = 201 };
            Assert.Equal("20.1", product.ProductVersionStr2);
            product.Clear(true);
            Assert.Equal("", product.ProductVersionStr2);
            product.ProductVersion10 = 201;
            Assert.Equal("20.1", product.ProductVersionStr2);
            Assert.True(product.IsVersionAuthorized("20.1"));

            // A cleared row holds no key version, so it authorizes nothing.
            product.Clear(true);
            // Clear(true) resets the stored version to 0, so even "20.1" is not authorized.
            Assert.Equal(0, product.ProductVersion10);
            Assert.False(product.IsVersionAuthorized("20.1"));
        }
    }
}
