/*
 * Reads the current user's product and license-server settings from the root key under
 * HKCU\Software and writes the license-server values back. The constructor walks that key tree
 * depth-first through processKey. Level 0 is the root, whose values give LS Host and LS Query
 * List, and its children are product keys. Their children are version keys, each becoming one
 * RegistryProductCU in RegistryProductList. The _productKeys field carries the current product key
 * pair from level 0 down to level 1, and the recursion always visits a product key before its
 * versions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace ZalriVan.RegistryStore
{
    public class RegistryHiveCU : RegistryHive
    {
        #region private variables
        internal const string SoftwareKeyName = @"Software";

        /// <summary>
        /// Holds the root and current product key across recursion levels; these keys stay open
        /// only while that product's using block in processKey runs, which spans the level-1 reads
        /// that use them.
        /// </summary>
        Tuple<RegistryKey, RegistryKey> _productKeys = null;
        #endregion

        #region constructor
        public RegistryHiveCU()
            :base(eRegistryHive.HKCU, SoftwareKeyName)
        {
            // If the root key is absent, the product list stays empty and the LS values keep their
            // defaults.
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser) {
                using (RegistryKey Software = hkcu.OpenSubKey(SoftwareKeyName)) {
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName)) {
                        if (rootrisa != null) {
                            if (RegistryDALDEVAN.DebugWriteConsole) Console.WriteLine("Registry HKCU:");
                            processKey(Software, rootrisa, 0, null);

                            rootrisa.Close();
                        }
                    }
                }
            }
        }

        void processKey(RegistryKey parentKey, RegistryKey subKey, int level, RegistryProductCU curProduct)
        {
            var pad = new string(' ', level * 3);
            // Strips the parent path and its backslash separator to get the bare key name for
            // debug output.
            var subKeyName = subKey.Name.Substring(parentKey.Name.Length + 1);
            if (RegistryDALDEVAN.DebugWriteConsole) Console.WriteLine(pad + "SubKey: " + subKeyName);

            object o;
            // At the root the LS values sit directly on the key, whereas the HKLM hive keeps them
            // in a Default subkey.
            if (level == 0) {
                o = subKey.GetValue("LS Host", null);
                if (o != null) LS_Host = o.ToString();
                o = subKey.GetValue("LS Query List", null);
                unpackTo_LS_Query_List(o);
            }

            foreach (var subSubKeyName in subKey.GetSubKeyNames()) {
                using (RegistryKey subSubKey = subKey.OpenSubKey(subSubKeyName)) {
                    // level is the depth below the root: at 0 the children are product keys, at 1
                    // they are version keys.
                    switch (level) {
                    //read DALDEVANSoftware
                    case 0:
                        _productKeys = new Tuple<RegistryKey, RegistryKey>(subKey, subSubKey);
                        break;

                    //read RISAXXXX
                    case 1:
                        // One product entry per version key; a product key with no version subkeys
                        // contributes nothing.
                        curProduct = new RegistryProductCU(_productKeys.Item1, _productKeys.Item2);
                        RegistryProductList.Add(curProduct);

                        // Only names that match the base class's version pattern become
                        // VersionMajorMinor, the value ProductView pairs hives on; others leave it
                        // unset.
                        if (_versionRegEx.IsMatch(subSubKeyName)) curProduct.VersionMajorMinor = subSubKeyName;

                        o = subSubKey.GetValue("EXE Path", null);
                        if (o != null) curProduct.ExePath = o.ToString();

                        o = subSubKey.GetValue("INI Path", null);
                        if (o != null) curProduct.IniPath = o.ToString();

                        // License values are read from the product key (subKey), not the version
                        // key, so every version of a product gets the same type and list; an
                        // unparseable License Type becomes None.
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

                            if (RegistryDALDEVAN.DebugWriteConsole) {
                                var vName = valueName;
                                if (String.IsNullOrWhiteSpace(valueName)) vName = "(Default)";
                                Console.WriteLine(pad + vName + " = " + v);
                            }
                        }
                        break;
                    }

                    // Recurses into every child at any depth; below level 1 nothing is read and
                    // curProduct is only passed along.
                    processKey(subKey, subSubKey, level + 1, curProduct);
                }
            }
        }
        #endregion

        #region override
        public override void DeleteRISArootKey()
        {
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser) {
                using (RegistryKey Software = hkcu.OpenSubKey(SoftwareKeyName, true)) {
                    if (Software != null) {
                        // throwOnMissingSubKey is false, so deleting an absent root key is a
                        // no-op.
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

                using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser) {
                    using (RegistryKey Software = hkcu.OpenSubKey(SoftwareKeyName)) {
                        if (Software != null) {
                            rootrisa = Software.OpenSubKey(RISArootKeyName);
                            if (rootrisa != null) rootrisa.Close();

                            Software.Close();
                        }
                    }
                }
                // The key was closed above but the variable stays non-null, so this reports
                // whether the open succeeded.
                return rootrisa != null;
            }
        }

        public override void Update_LS_Host(string lsHostName)
        {
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser) {
                using (RegistryKey Software = hkcu.OpenSubKey(SoftwareKeyName)) {
                    // Written on the root key itself, where the constructor reads it; if the root
                    // key is absent nothing is written and no error is raised.
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName, true)) {
                        if (rootrisa != null) {
                            rootrisa.SetValue("LS Host", lsHostName);
                            rootrisa.Close();
                        }
                    }
                }
            }
        }

        public override void Update_LS_Query_List(List<string> lsQueryList)
        {
            // Validation runs before any registry access; the list is stored '~'-joined, matching
            // how ProductView splits it.
            validate_LS_Query_List(lsQueryList);
            using (RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser) {
                using (RegistryKey Software = hkcu.OpenSubKey(SoftwareKeyName)) {
                    using (RegistryKey rootrisa = Software.OpenSubKey(RISArootKeyName, true)) {
                        if (rootrisa != null) {
                            rootrisa.SetValue("LS Query List", string.Join("~", lsQueryList));
                            rootrisa.Close();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
