/*
 * Base for one product entry in a hive: its name, license type, license type list, paths and
 * version parts. The registry-key constructor derives the name from the child key path.
 * UnpackTo_LicenseTypeList fills the list from a comma-joined value and marks the list as
 * supported. Subclasses write changes back to the registry only after validate_LicenseTypeList
 * passes.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriVan.RegistryStore
{
	public enum eLicenseTypeReg
	{
		None,
		Subscription,
		Network,
		Key
	}

    public abstract class RegistryProduct
    {
        private string _version;

        public abstract void UpdateLicenseType(eLicenseTypeReg newLicType);
        public abstract void UpdateLicenseTypeList(List<eLicenseTypeReg> newLicTypeList);

        public string Name { get; set; }
        public eRegistryHive Hive { get; internal set; }
        public eLicenseTypeReg LicenseType { get; internal set; }
        public List<eLicenseTypeReg> LicenseTypeList { get; private set; }
        public bool IsLicenseTypeListSupported { get; private set; }

        public string ExePath { get; internal set; }
        public string IniPath { get; internal set; }
        public string VersionMajorMinor { get; internal set; }
        public string VersionPatchBuild { get; internal set; }

        public string Version
        {
            get
            {
                if (_version != null) return _version;

                if (VersionMajorMinor == null) _version = string.Empty;
                else if (VersionPatchBuild == null) _version = VersionMajorMinor;
                else _version = VersionMajorMinor + "." + VersionPatchBuild;

                return _version;
            }

            set
            {
                _version = value;
            }
        }



        protected RegistryProduct(eRegistryHive rh, string name)
        {
            this.Hive = rh;
            this.Name = name;
            this.LicenseType = eLicenseTypeReg.None;
            this.LicenseTypeList = new List<eLicenseTypeReg>();
        }

        /// <summary>
        /// Name is the child key path minus the parent path and one separator: parent "A\B" and
        /// child "A\B\Prod" give "Prod".
        /// </summary>
        protected RegistryProduct(eRegistryHive rh, RegistryKey parentRegKey, RegistryKey productRegKey)
            :this(rh, productRegKey.Name.Substring(parentRegKey.Name.Length + 1))
        {

        }

        /// <summary>
        /// An empty list passes, while None entries and repeats are rejected, each with a different
        /// exception type.
        /// </summary>
        protected void validate_LicenseTypeList(List<eLicenseTypeReg> licTypeList)
        {
            if (licTypeList.Any(x => x == eLicenseTypeReg.None)) 
                throw new ArgumentException("License Type List Contains Invalid LicenseType");

            bool hasDup = licTypeList.GroupBy(x => x).Any(g => g.Count() > 1);

            if (hasDup) throw new ApplicationException("Duplicate(s) in License Type List"); 
        }

        internal void UnpackTo_LicenseTypeList(string regValue)
        {
            this.IsLicenseTypeListSupported = true;
            this.LicenseTypeList.Clear();

            if (string.IsNullOrEmpty(regValue)) return;

            string[] items = regValue.Split(',');

            foreach (string item in items)
            {
                eLicenseTypeReg tmp;
                // An item that doesn't parse leaves tmp at its default, None, and it is still
                // added.
                Enum.TryParse<eLicenseTypeReg>(item, out tmp);
                this.LicenseTypeList.Add(tmp);
            }
        }
    }
}
