/*
 * Base for a per-hive view of the registry data. Each subclass supplies its hive tag and software
 * key name, and implements root-key deletion and the LS host and query list writes. The base owns
 * the product list and the query list, both created empty in the constructor. It also provides a
 * validation step for outgoing query lists and a parser that refills the query list from a raw
 * registry value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalriVan.RegistryStore
{
    public enum eRegistryHive { HKCU, HKLM}

    public abstract class RegistryHive
    {
        #region static
        internal const string RISArootKeyName = "DALDEVAN Technologies";
        #endregion

        protected eRegistryHive _regHive;
        private string _softwareKeyName;  //Differs in HKCU and HKLM
        public abstract void DeleteRISArootKey();
        public abstract bool HasRISArootKey { get; }
        public List<RegistryProduct> RegistryProductList { get; private set; }
        public string LS_Host { get; protected set; }
        public List<string> LS_Query_List { get; private set; }

        protected Regex _versionRegEx = new Regex(@"^(\d+\.)?(\d+\.)?(\d+\.)?(\*|\d+)$");

        protected RegistryHive(eRegistryHive regHive, string softwareKeyName)
        {
            this._regHive = regHive;
            this._softwareKeyName = softwareKeyName;
            RegistryProductList = new List<RegistryProduct>();
            LS_Query_List = new List<string>();
        }

        /// <summary>
        /// Rejects a list that holds a null or any repeated string. The comparison is exact, so "a"
        /// and "A" count as distinct, and an empty list passes.
        /// </summary>
        protected void validate_LS_Query_List(List<string> lsQuerylist)
        {
            if (lsQuerylist.Any(x => x == null)) throw new ApplicationException("Null string in LS Query List");

            bool hasDup = lsQuerylist.GroupBy(x => x).Any(g => g.Count() > 1);

            if (hasDup) throw new ApplicationException("Duplicate(s) in LS Query List");
        }

        protected void unpackTo_LS_Query_List(object regValue)
        {
            // Cleared first so that a null or empty value leaves the list empty rather than still
            // holding earlier entries.
            this.LS_Query_List.Clear();

            if (regValue == null) return;

            string qryString = regValue.ToString();

            if (string.IsNullOrEmpty(qryString)) return;

            // Splits on both separators and keeps whichever gives more items, the tilde on a tie,
            // so "a~b" and "a,b" both give two entries and "a,b~c" gives "a,b" and "c".
            string[] q1 = qryString.Split(new string[] { RegistryDALDEVAN.QueryListSeparator }, StringSplitOptions.None);
            string[] q2 = qryString.Split(',');

            string[] items = q1.Length >= q2.Length ? q1 : q2;

            this.LS_Query_List.AddRange(items);
        }

        public abstract void Update_LS_Host(string lsHost);
        public abstract void Update_LS_Query_List(List<string> lsQueryList);
    }
}
