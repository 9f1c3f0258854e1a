/*
 * Exercises the library against Mono's registry. ProductView and RegistryDALDEVAN read and write
 * the vendor keys that Reg creates in the machine and user hives. The RMS calls are checked to end
 * in a refusal when no license server answers. The string and version helpers are checked with
 * fixed inputs. Registry tests share one collection, and each constructor empties the vendor keys
 * first, so no test sees another test's products or server settings.
 */
using ClientProgramKeyLib;
using Microsoft.Win32;
using RMS_WrapperLib;
using RMS_WrapperLib.Helpers;
using System;
using System.Linq;
using System.Text;
using Xunit;
using ZalriVan;
using ZalriVan.RegistryStore;

namespace Tests
{
    /// <summary>
    /// xUnit never runs tests of the same named collection in parallel, which matters because every
    /// registry test shares one process-wide registry.
    /// </summary>
    [Collection("registry")]
    public class ProductViewTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so Clear runs before every test here.
        /// </summary>
        public ProductViewTests() { Reg.Clear(); }

        /// <summary>
        /// Each entry gets its own GUID-named key, so repeated calls never overwrite one another.
        /// </summary>
        static void uninstallEntry(string publisher, string name, string version, string uninstall = "")
        {
            var k = Registry.LocalMachine.CreateSubKey(Reg.Uninstall + @"\{" + Guid.NewGuid() + "}");
            k.SetValue("Publisher", publisher);
            k.SetValue("DisplayName", name);
            k.SetValue("DisplayVersion", version);
            k.SetValue("UninstallString", uninstall);
        }

        [Fact]
        public void ListsHiveProductsJoinedAndUninstallListProductsOnce()
        {
            Reg.LM("proda", "21.0");
            Reg.CU("proda", "21.0");
            Reg.LM("prodb", "5.1");
            // Only entries from the vendor's publisher are listed: "Other" is skipped, and
            // "proda", already a hive product, appears once.
            uninstallEntry("DALDEVAN Technologies", "proda", "21.0.3");
            uninstallEntry("DALDEVAN Technologies", "proda Network Server", "21.0.5", "\"C:\\A\\setup.exe\" /u");
            uninstallEntry("Someone Else", "Other", "1.0");
            // A key named NotAGuid with no DisplayName must not show up in the list.
            Registry.LocalMachine.CreateSubKey(Reg.Uninstall + @"\NotAGuid").SetValue("Publisher", "DALDEVAN");
            // A version key without an InstallGUID still makes "prodc" a listed product.
            Registry.LocalMachine.CreateSubKey($@"SOFTWARE\{Reg.Root}\prodc\2.0").Close();

            var pv = new ProductView();

            // OrderBy on a bool puts false first, so the hive products come sorted by name and the
            // uninstall-only product comes last, whatever order the view returns.
            Assert.Equal(new[] { "proda", "prodb", "prodc", "proda Network Server" }, pv.ProductsList.Select(x => x.Name).OrderBy(x => x == "proda Network Server").ThenBy(x => x));
            var a = pv.GetProductAnyVersion("proda");
            // proda has keys in both hives, so both Has flags hold, and its version key "21.0"
            // supplies VersionMajorMinor.
            Assert.True(a.IsInstalled && a.HasProductLM && a.HasProductCU && a.IsCore15);
            Assert.Equal("21.0", a.VersionMajorMinor);
            Assert.False(pv.GetProductAnyVersion("prodb").HasProductCU);
            var server = pv.GetProductAnyVersion("proda Network Server");
            // Assert.Same proves the server product holds the very object proda uses for its
            // machine-hive product.
            Assert.Same(a.ProductLM, server.ProductLM);
            // The uninstall string is split after the executable's closing quote: the quoted path
            // stays intact and the leading space before "/u" is dropped.
            Assert.Equal("\"C:\\A\\setup.exe\"", server.UnInstallExe);
            Assert.Equal("/u", server.UnInstallArgList);
            Assert.Equal(1, pv.IsProductInstalled("proda Network Server"));
            // A version that was never installed has no InstallGUID, so no uninstall entry.
            Assert.Null(pv.GetProductAnyVersion("prodc").ProductLM.UnInstallString);

            // A 32-bit system has no WOW6432Node uninstall key: only the hives' products are listed.
            Registry.LocalMachine.DeleteSubKeyTree(Reg.Uninstall);
            // The view is rebuilt so the product list is read again without the uninstall key.
            pv = new ProductView();
            Assert.Equal(new[] { "proda", "prodb", "prodc" }, pv.ProductsList.Select(x => x.Name).OrderBy(x => x));
            Assert.Null(pv.GetProductAnyVersion("proda").UnInstallExe);
        }

        [Fact]
        public void UpdatesLicenseTypesAndServerSettingsInBothHives()
        {
            // The machine hive stores the type as the text "Key", which is read back as
            // eLicenseTypeReg.Key.
            Reg.LM("proda", "21.0", "Key");
            Reg.CU("proda", "21.0");
            Reg.Servers("old", "x~y");
            var pv = new ProductView();
            Assert.Equal(eLicenseTypeReg.Key, pv.GetLicenseTypeList("proda").LicenseType1);

            pv.UpdateLicenseType("proda", eLicenseTypeReg.Subscription);
            // The None in the middle is dropped, so "Network,Key" is stored and reads back as
            // Network, Key, None.
            pv.UpdateLicenseTypeList3("proda", eLicenseTypeReg.Network, eLicenseTypeReg.None, eLicenseTypeReg.Key);
            pv.Update_LS_Host("srv1");
            // Spaces around each server name are trimmed before the names are joined with "~".
            pv.Update_LS_QueryList(" srv1 ~ srv2 ");

            // The path's prefix picks the hive: SOFTWARE for the machine hive, Software for the
            // user hive.
            foreach (var p in new[] { $@"SOFTWARE\{Reg.Root}\proda", $@"Software\{Reg.Root}\proda" })
            {
                var k = (p.StartsWith("SOFTWARE") ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(p);
                Assert.Equal("Subscription", k.GetValue("License Type"));
                Assert.Equal("Network,Key", k.GetValue("License Type List"));
            }
            var ltl = new ProductView().GetLicenseTypeList("proda");
            Assert.Equal(new[] { eLicenseTypeReg.Network, eLicenseTypeReg.Key, eLicenseTypeReg.None }, new[] { ltl.LicenseType1, ltl.LicenseType2, ltl.LicenseType3 });
            // Mono lists the machine hive's "Default" key as "default", which the reader doesn't
            // take for the server settings' key, so that hive is read back directly.
            var lmDefault = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{Reg.Root}\Default");
            Assert.Equal("srv1", lmDefault.GetValue("LS Host"));
            Assert.Equal("srv1~srv2", lmDefault.GetValue("LS Query List"));
            // Read through RegistryDALDEVAN, the "~"-separated query list comes back as an array.
            var cu = new RegistryDALDEVAN().HiveCU;
            Assert.Equal("srv1", cu.LS_Host);
            Assert.Equal(new[] { "srv1", "srv2" }, cu.LS_Query_List);

            // A repeated license type or server name throws, and afterwards the stored list is
            // still "Network,Key".
            Assert.Throws<ApplicationException>(() => pv.UpdateLicenseTypeList3("proda", eLicenseTypeReg.Key, eLicenseTypeReg.Key, eLicenseTypeReg.None));
            Assert.Throws<ApplicationException>(() => pv.Update_LS_QueryList("a~a"));
            Assert.Equal("Network,Key", Registry.LocalMachine.OpenSubKey($@"SOFTWARE\{Reg.Root}\proda").GetValue("License Type List"));

            var reg = new RegistryDALDEVAN();
            reg.DeleteRISArootKeys();
            Assert.False(reg.HiveCU.HasRISArootKey || reg.HiveLM.HasRISArootKey);
            // A second delete, with both root keys already gone, must not throw.
            reg.DeleteRISArootKeys();
        }
    }

    public class RMSTests
    {
        [Fact]
        public async System.Threading.Tasks.Task ServerLookupsEndInTheClientLibrarysRefusal()
        {
            // With no server answering the broadcast, the lookup reports NoResponseToBroadcast and
            // an empty list.
            var servers = await RMS_DALDEVAN.GetServerInfoAsync();
            Assert.Equal(eGetServerStatus.NoResponseToBroadcast, servers.Status);
            Assert.Empty(servers.ServerList);

            // Setting the server succeeds, but fetching features reports no server running and
            // leaves the client library uninitialized.
            var features = await RMS_DALDEVAN.GetFeaturesAsync("7150@srv1");
            Assert.Equal(eSetServerStatus.Success, features.SetServerStatus);
            Assert.Equal(eGetFeaturesStatus.NoServerRunning, features.GetFeaturesStatus);
            Assert.Empty(features.FeatureList);
            Assert.False(RMS_DALDEVAN.IsInitialized);

            var server = new RMS_Server { Name = "srv1" };
            Assert.Equal(eGetServerDetail.Unknown, await server.GetServerDetailsAsync());
        }
    }

    public class RuleTests
    {
        [Fact]
        public void ReturnCodesAreTrimmedAtTheFirstNullAndGroupedInSixes()
        {
            // Text after the first null is cut off, then the digits are left-padded with zeros to
            // 18 and grouped in sixes: "123456789ABCDEF0" (16) becomes 001234-56789A-BCDEF0, and
            // 20 digits keep only the first 18.
            Assert.Equal("001234-56789A-BCDEF0", PKEY_Wrapper.FormatRawRUS(new StringBuilder("123456789ABCDEF0\0junk")));
            Assert.Equal("123456-789ABC-DEF012", PKEY_Wrapper.FormatRawRUS(new StringBuilder("123456789ABCDEF01234")));
            // A leading null cuts off everything after it, leaving an empty string.
            Assert.Equal("", new StringBuilder("\0abc").TrimNulls().ToString());
            Assert.Equal("abc", new StringBuilder("abc").TrimNulls().ToString());
        }

        [Fact]
        public void ALicensedVersionCoversEarlierMajorMinorVersionsOnly()
        {
            var f = new RMSFeature("proda", "5.2");
            // The licensed version is 5.2: 5.2.9 passes because it is no later than 5.2, 5.0 and
            // 4.9 are earlier, and 5.3 and 6.0 are later. An empty version fails even though
            // "".ToVersion() gives 1.0.
            foreach (var (v, ok) in new[] { ("5.2.9", true), ("5.0", true), ("4.9", true), ("5.3", false), ("6.0", false), ("", false) })
            {
                f.SetIfVersionIsAuthorized(v);
                Assert.Equal(ok, f.VersionIsAuthorized);
            }
            // With no licensed version set, no version is authorized.
            f = new RMSFeature("proda", "");
            f.SetIfVersionIsAuthorized("1.0");
            Assert.False(f.VersionIsAuthorized);
        }

        [Fact]
        public void VersionsArePaddedToFourPartsAndComparedPartByPart()
        {
            // Missing parts become zero, and an empty string becomes 1.0.0.0.
            Assert.Equal(new Version(5, 2, 0, 0), "5.2.".ToVersion());
            Assert.Equal(new Version(1, 0, 0, 0), "".ToVersion());
            // Parts compare as numbers, so 9 < 10 gives -1, though "9.1" sorts after "10.0" as
            // text.
            Assert.Equal(-1, "9.1".ToVersion().VersionCompare("10.0".ToVersion()));
            Assert.Equal(1, "5.2.0.1".ToVersion().VersionCompare("5.2".ToVersion()));
            Assert.Equal(0, "5.2".ToVersion().VersionCompare("5.2.0.0".ToVersion()));
            Assert.Equal(new[] { "5.10", "10.0", "9.1" }.OrderBy(x => x, new CompareVersionStr()), new[] { "5.10", "9.1", "10.0" });
        }
    }
}
