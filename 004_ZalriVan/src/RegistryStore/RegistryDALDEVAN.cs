/*
 * Holds one hive object for the current user and one for the local machine, and forwards each
 * root-key delete and each LS host or query list update to both, current user first. The
 * constructor calls Refresh, so both hives exist from construction on. The separator constant is
 * also used by the hive base class when it splits a stored query list.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using ZalriVan.RegistryStore;

namespace ZalriVan.RegistryStore
{
    public class RegistryDALDEVAN
    {
        #region static
        internal const string RISArootKeyName = "DALDEVAN Technologies";
        internal const string QueryListSeparator = "~";

        public static bool DebugWriteConsole { get; set; }
        #endregion
        public RegistryHive HiveCU { get; private set; }
        public RegistryHive HiveLM { get; private set; }
        
        public RegistryDALDEVAN()
        {
            Refresh();
        }

        /// <summary>
        /// Replaces both hive objects with new instances; any reference taken earlier from HiveCU
        /// or HiveLM keeps pointing at the old object.
        /// </summary>
        public void Refresh()
        {
            HiveCU = new RegistryHiveCU();
            HiveLM = new RegistryHiveLM();
        }

        public void DeleteRISArootKeys()
        {
            HiveCU.DeleteRISArootKey();
            HiveLM.DeleteRISArootKey();
        }

        public void Update_LS_Host(string lsHostName)
        {
            HiveCU.Update_LS_Host(lsHostName);
            HiveLM.Update_LS_Host(lsHostName);
        }

        /// <summary>
        /// No checks happen here, and both hives receive the same list instance.
        /// </summary>
        public void Update_LS_Query_List(List<string> lsQueryList)
        {
            HiveCU.Update_LS_Query_List(lsQueryList);
            HiveLM.Update_LS_Query_List(lsQueryList);
        }
    }
}
