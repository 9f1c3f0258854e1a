/*
 * Writes a plain-text diagnostic snapshot to a file. It records machine information, locking data
 * and build time, then the visible installed products, SLS login and license lists, and RMS server
 * license totals. Write opens the shared writer and calls write, which emits every line through
 * add and newLine into that writer. Any exception is held until the writer is closed, then
 * rethrown to the caller.
 */
using LicensingDashboard.Models.Requests;
using LicensingDashboard.Models.SLS;
using LicensingDashboard.ViewModels.Helpers;
using LicensingDashboard.ViewModels.InstalledProducts;
using LicensingDashboard.ViewModels.Key;
using System;
using System.IO;
using System.Linq;

namespace LicensingDashboard.Models.Log
{
    public class SnapshotToDALDEVAN
    {
        private StreamWriter _sw;

        public void Write(string fn, 
            InstalledProductListResponse insResp, 
            RMSdataResponse rmsResp, 
            SLSdataResponse slsResp, 
            string lockSelector, string lockCode)
        {
            // The exception is kept so the finally block can close the file first. The caller then
            // sees the failure with the partial file already released.
            Exception caughtEx = null;
            try
            {
                _sw = new StreamWriter(fn);
                write(insResp, rmsResp, slsResp, lockSelector, lockCode);
            }
            catch (Exception ex)
            {
                caughtEx = ex;
            }
            finally
            {
                _sw?.Close();
                if (caughtEx != null) throw caughtEx;
            }
        }

        private void write(InstalledProductListResponse insResp, RMSdataResponse rmsResp, SLSdataResponse slsResp, 
            string lockSelector, string lockCode)
        {
            // Acquire never throws for registry or file problems, so the header is written even
            // when those lookups fail.
            var infraStruct = InfraStructureInfo.Acquire();
            add($"Computer Name: {infraStruct.MachineName}");
            add($"OS: {infraStruct.OS_FullName}  version: {infraStruct.OS_Version} releaseID: {infraStruct.Win10_ReleaseID}  Memory: {infraStruct.MemoryGb} Gb");
            add($".NET Framework Release ID: {infraStruct.DotNetReleaseID}");
            add($"DALDEVAN Licensing version: {infraStruct.LicensingVersion}");

            add($"Machine Locking data (new style) - Selector: {lockSelector}   Code: {lockCode}");
            add($"Snapshot created on: {DateTime.Now.ToString("dd-MMM-yyyy HH:mm")};  Dashboard build {Utility.GetAssyBuildDTstr()}");
            newLine();

            // The count includes hidden products, while the loop skips them. Five products with
            // one hidden print "5 Installed Product(s):" followed by four lines.
            add($"{insResp.ProductList.Count} Installed Product(s):");
            newLine();
            foreach (var prod in insResp.ProductList)
            {
                if (prod.IsVisible == false) continue;
                // Registry license types are joined by their enum names, for example
                // "Subscription, Network".
                string junoList = string.Join(", ", prod.RegistryLicenseTypes.Select(x => x.ToString()));
                junoList = junoList.Replace("Cloud", "Subscription"); // Should no longer occure

                var productFamilyAdditional = prod.ProdIdent.IsA_ProductFamily ? " (Product Family) " : string.Empty;
                add($"{prod.DisplayProductName} {prod.VersionStr}{productFamilyAdditional}, EXE path = {prod.ExePath}, (Registry) License Type(s): {junoList}", 1);
            }

            newLine();
            add("SLS data:");
            newLine();

            // Login state is judged by SLSLicenses being non-null, while the name shown comes from
            // SLSuser.
            if (slsResp.SLSLicenses == null) add("Not Logged in",1);
            else add($"Logon: {slsResp.SLSuser.Username}", 1);

            if (slsResp.SLSLicenses != null) add($"Company: {slsResp.SLSLicenses.SelectedCompany.Name}", 1);

            // Each license section is written only when its list is non-null. An empty list still
            // prints a "0 …" heading.
            if (slsResp.SubscriptionLicenses != null)
            {
                newLine();
                add($"{slsResp.SubscriptionLicenses.Count} Subscription Licenses:", 1);
                foreach(ExpiringLicense el in slsResp.SubscriptionLicenses)
                {
                    var expiredStr = el.IsExpired ? "EXPIRED" : string.Empty;
                    add($"{el.ProductName}, expires = {el.ExpirationStr} {expiredStr}", 2);
                }
            }

            if (slsResp.NetworkLicenses != null)
            {
                newLine();
                add($"{slsResp.NetworkLicenses.Count} RMS Licenses:", 1);
                foreach (ExpiringLicense el in slsResp.NetworkLicenses)
                {
                    var expiredStr = el.IsExpired ? "EXPIRED" : string.Empty;
                    add($"{el.ProductName}, expires = {el.ExpirationStr} {expiredStr}", 2);
                }
            }

            if (slsResp.FlattenedStandaloneProducts != null)
            {
                newLine();
                add($"{slsResp.FlattenedStandaloneProducts.Count} Perpetual Keys:", 1);
                foreach (StandaloneProduct sp in slsResp.FlattenedStandaloneProducts)
                {
                    add($"{sp.ProductName} is authorized by:", 2);
                    foreach (StandaloneLicenses sl in sp.PerpetualLicenses)
                    {
                        // The expiration is appended only when present. All key IDs of one license
                        // go on a single line.
                        var expirStr = string.IsNullOrEmpty(sl.ExpirationStr) ? string.Empty : ", expiration " + sl.ExpirationStr;
                        var kidStrs = sl.KeyIDs.Select(x => x.KeyIDstr);
                        add("Key(s) " + string.Join(", ", kidStrs) + " " + expirStr, 3);
                    }
                }
            }

            newLine();
            add("RMS data:");
            newLine();
            // A null RMS list ends the snapshot right after the heading, while an empty list
            // prints a notice.
            if (rmsResp.ProductList == null) return;
            if (rmsResp.ProductList.Count == 0) add("No RMS data available", 1);
            else
            {
                foreach (var prod in rmsResp.ProductList)
                {
                    foreach (var vers in prod.VersionList)
                    {
                        foreach (var svr in vers.ServerList)
                        {
                            // First throws InvalidOperationException when a server has no feature
                            // matching this product and version. Write then closes the file and
                            // rethrows.
                            var licTot = svr.FeaturesAsync.First(x => x.ProductName == prod.ProductName && x.VersionStr == vers.VersionStr).TotalLicenses;
                            add($"{prod.ProductName} {vers.VersionStr} on {svr.ServerName}, total licenses = {licTot}", 1);
                        }
                    }
                    newLine();
                }
            }
        }
        /// <summary>
        /// Each indent level adds three spaces, so level 2 gives six spaces of padding.
        /// </summary>
        void add(string msg, int indent = 0)
        {
            var pad = new string(' ', indent*3);
            _sw.WriteLine(pad + msg);
        }

        void newLine()
        {
            _sw.WriteLine(string.Empty);
        }
    }
}
