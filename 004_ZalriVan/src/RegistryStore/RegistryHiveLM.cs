/*
 * Reads the machine's product, version and license-server data from the root key under
 * HKLM\SOFTWARE, writes the license-server values back, and separately lists publisher-filtered
 * entries from the 32-bit uninstall list. The constructor walks the tree depth-first through
 * processKey. The root's Default child supplies LS Host and LS Query List, and the other children
 * are product keys. Their children are version keys that each become a RegistryProductLM, and a
 * version key's own Default child adds paths. _productKeys and the curProduct argument carry the
 * current product down the recursion, so data read one level deeper lands on the entry created
 * above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ZalriVan.RegistryStore
{
    public class RegistryHiveLM : RegistryHive
    {
        #region private variables
        internal const string SoftwareKeyName = @"SOFTWARE";

        /// <summary>
        /// Current root and product key pair, set at level 0 and used at level 1; these keys are
        /// open only while that product's using block runs, which covers the nested level-1 call.
        /// </summary>
        Tuple<RegistryKey, RegistryKey> _productKeys = null;
        #endregion

        #region constructor

        public RegistryHiveLM()
            : base(eRegistryHive.HKLM, SoftwareKeyName)
        {
            // If the root key is absent, RegistryProductList stays empty and the LS values keep
            // their defaults.
            using (RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine) {
                using (RegistryKey Software = hklm.OpenSubKey(SoftwareKeyName)) {
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName)) {
                        if (rootrisa != null) {
                            if (RegistryDALDEVAN.DebugWriteConsole) Console.WriteLine("Registry HKLM:");
                            processKey(Software, rootrisa, 0, null);

                            rootrisa.Close();
                        }
                    }
                }
            }
        }

        void processKey(RegistryKey parentKey, RegistryKey subKey, int level, RegistryProductLM curProduct)
        {
            var pad = new string(' ', level * 3);

            // OpenSubKey returns null for a child that no longer exists, for example one removed
            // between listing and opening; such a branch is skipped.
            if (subKey == null) return;

            var subKeyName = subKey.Name.Substring(parentKey.Name.Length + 1);
            if (RegistryDALDEVAN.DebugWriteConsole) Console.WriteLine(pad + "SubKey: " + subKeyName);
            // Children are handled by depth: at level 0 they are product keys or Default, at level
            // 1 version keys, and at level 2 the subkeys of a version key.
            var subSubKeyNames = subKey.GetSubKeyNames();
            foreach (var subSubKeyName in subSubKeyNames) {
                using (Microsoft.Win32.RegistryKey subSubKey = subKey.OpenSubKey(subSubKeyName)) {
                    object o;
                    switch (level) {
                    //read DALDEVANSoftware
                    case 0:
                        // "Default" is skipped as a product, so it never becomes _productKeys, and
                        // its subkeys are not read as product versions.
                        if (subSubKeyName == "Default") {
                            o = subSubKey.GetValue("LS Host", null);
                            if (o != null) LS_Host = o.ToString();
                            o = subSubKey.GetValue("LS Query List", null);
                            unpackTo_LS_Query_List(o);
                            continue;
                        }
                        else _productKeys = new Tuple<RegistryKey, RegistryKey>(subKey, subSubKey);
                        break;

                    //read RISAXXXX
                    case 1:
                        // Relies on level 0 having set _productKeys for this branch.
                        curProduct = new RegistryProductLM(_productKeys.Item1, _productKeys.Item2);
                        RegistryProductList.Add(curProduct);

                        // VersionMajorMinor is set only when the version key name matches the base
                        // class's pattern; ProductView pairs HKLM and HKCU entries on this value.
                        if (_versionRegEx.IsMatch(subSubKeyName)) curProduct.VersionMajorMinor = subSubKeyName;

                        // A non-empty InstallGUID is what ProductView treats as installed.
                        o = subSubKey.GetValue("InstallGUID", null);
                        if (o != null) curProduct.InstallGUID = o.ToString();

                        o = subSubKey.GetValue("RevisionGUID", null);
                        if (o != null) curProduct.RevisionGUID = o.ToString();

                        // License values come from the product key (subKey), not the version key,
                        // so all versions of one product share them; an unparseable License Type
                        // becomes None.
                        foreach (var valueName in subKey.GetValueNames()) {
                            var v = subKey.GetValue(valueName).ToString();
                            switch (valueName) {
                            case "License Type":
                                curProduct.LicenseType = Enum.TryParse(v, out eLicenseTypeReg i) ? i : eLicenseTypeReg.None;
                                break;
                            case "License Type List":
                                curProduct.UnpackTo_LicenseTypeList(v);
                                break;
                            }
                        }
                        break;

                    case 2:
                        // At level 2 only a version key's Default child is read; other children
                        // are still recursed into but contribute nothing.
                        if (subSubKeyName != "Default") break;

                        // Paths come from the Default child, while Version is read from the
                        // version key itself (subKey at this level) into VersionPatchBuild.
                        o = subSubKey.GetValue("EXE Path", null);
                        if (o != null) curProduct.ExePath = o.ToString();

                        o = subSubKey.GetValue("INI Path", null);
                        if (o != null) curProduct.IniPath = o.ToString();

                        foreach (var valueName in subKey.GetValueNames()) {
                            var v = subKey.GetValue(valueName).ToString();
                            if (valueName == "Version") curProduct.VersionPatchBuild = v;
                        }
                        break;
                    }

                    // The curProduct created at level 1 reaches level 2 through this argument;
                    // recursion continues at every depth even where nothing more is read.
                    processKey(subKey, subSubKey, level + 1, curProduct);
                }
            }
        }
        #endregion

        #region override
        public override void DeleteRISArootKey()
        {
            using (RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine) {
                using (RegistryKey Software = hklm.OpenSubKey(SoftwareKeyName, true)) {
                    if (Software != null) {
                        // throwOnMissingSubKey is false, so an absent root key is not an error;
                        // SOFTWARE is opened writable because the delete goes through it.
                        Software.DeleteSubKeyTree(RISArootKeyName, false);
                        Software.Close();
                    }
                }
            }
        }

        public override bool HasRISArootKey
        {
            get {
                RegistryKey rootrisa = null;
                using (RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine) {
                    using (RegistryKey Software = hklm.OpenSubKey(SoftwareKeyName)) {
                        if (Software != null) {
                            rootrisa = Software.OpenSubKey(RISArootKeyName);
                            if (rootrisa != null) rootrisa.Close();

                            Software.Close();
                        }
                    }
                }
                // The key was already closed, but the reference stays non-null, so this reports
                // whether opening it succeeded.
                return rootrisa != null;
            }
        }

        public override void Update_LS_Host(string lsHostName)
        {
            using (RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine) {
                using (RegistryKey Software = hklm.OpenSubKey(SoftwareKeyName)) {
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName)) {
                        if (rootrisa != null) {
                            // Written to the root's Default child, where the constructor reads it;
                            // only that child is opened writable, and if either key is absent
                            // nothing is written.
                            using (RegistryKey hostAndList = rootrisa.OpenSubKey("Default", true)) {
                                if (hostAndList != null) {
                                    hostAndList.SetValue("LS Host", lsHostName);
                                    hostAndList.Close();
                                }
                            }
                            rootrisa.Close();
                        }
                    }
                }
            }
        }

        public override void Update_LS_Query_List(List<string> lsQueryList)
        {
            // Validation precedes any registry access; the stored form is '~'-joined, the same
            // separator ProductView uses.
            validate_LS_Query_List(lsQueryList);
            using (RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine)
            {
                using (RegistryKey Software = hklm.OpenSubKey(SoftwareKeyName)) {
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName)) {
                        if (rootrisa != null) {
                            using (RegistryKey hostAndList = rootrisa.OpenSubKey("Default", true)) {
                                if (hostAndList != null) {
                                    hostAndList.SetValue("LS Query List", string.Join("~", lsQueryList));
                                    hostAndList.Close();
                                }
                            }
                            rootrisa.Close();
                        }
                    }
                }
            }
        }
        #endregion

        #region internal static
        /// <summary>
        /// Scans only the 32-bit (WOW6432Node) uninstall list and only keys named as GUIDs whose
        /// Publisher starts with "DALDEVAN". Missing values become empty strings, so later Substring
        /// and IndexOf calls in ProductView get no nulls.
        /// </summary>
        internal static List<RegistryProductLM> GetDALDEVANProductsFromUnInstallList()
        {
            var list = new List<RegistryProductLM>();

            using (var hklm = Microsoft.Win32.Registry.LocalMachine) {
                // A 32-bit system has no WOW6432Node key, and so no products listed there.
                using (var Software = hklm.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall")) {
                    if (Software == null) return list;
                    var subKeys = Software.GetSubKeyNames();
                    foreach (var subKey in subKeys) {
                        Guid g;
                        // Keys whose names don't parse as a GUID, in any format Guid.TryParse
                        // accepts, braced or plain, are skipped.
                        if (!Guid.TryParse(subKey, out g)) continue;

                        using (RegistryKey sk = Software.OpenSubKey(subKey)) {
                            var valPublisher = sk.GetValue("Publisher", null);
                            if (valPublisher != null) {
                                var publisher = valPublisher.ToString();
                                // The prefix match is case-sensitive.
                                if (publisher.StartsWith("DALDEVAN")) {
                                    var valDisplayName = sk.GetValue("DisplayName", null);
                                    var displayName = valDisplayName == null ? String.Empty : valDisplayName.ToString();
                                    var valDisplayVersion = sk.GetValue("DisplayVersion", null);
                                    var displayVersion = valDisplayVersion == null ? String.Empty : valDisplayVersion.ToString();
                                    var valInstallLocation = sk.GetValue("InstallLocation", null);
                                    var installLocation = valInstallLocation == null ? String.Empty : valInstallLocation.ToString();
                                    var valUninstallString = sk.GetValue("UninstallString", null);
                                    var uninstallString = valUninstallString == null ? String.Empty : valUninstallString.ToString();

                                    // The name is the full DisplayName, which is why ProductView
                                    // matches registry keys on its first word. VersionMajorMinor
                                    // keeps the first two dot-separated parts of DisplayVersion:
                                    // 3.1.7 gives 3.1, 5 gives 5, and an empty version stays
                                    // empty. ExePath takes the InstallLocation value, and
                                    // InstallGUID is left unset.
                                    var rp = new RegistryProductLM(displayName) {
                                        Version = displayVersion,
                                        VersionMajorMinor = string.Join(".", displayVersion.Split('.').Take(2)),
                                        ExePath = installLocation,
                                        UnInstallString = uninstallString
                                    };
                                    list.Add(rp);
                                }
                            }
                            sk.Close();
                        }
                    }
                    Software.Close();
                }
            }
            return list;
        }
        #endregion
    }
}
