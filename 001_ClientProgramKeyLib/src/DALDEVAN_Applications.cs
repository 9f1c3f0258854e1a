/*
 * Builds, once, a fixed table of the sixteen applications the key library knows, and exposes it as
 * a list plus two lookups: one by display name and one by eApplicationIndex. The static
 * constructor creates every DALDEVAN_App entry with its name, index and display order. It then
 * derives both dictionaries from that same list, so all three views share the same objects.
 * eApplicationIndex numbers the applications from 0; idUnknown, at -1, has no entry in the table.
 */
using System.Collections.Generic;
using System.Linq;

namespace ClientProgramKeyLib
{
    //** taken from:  PKEY.H, page 1
    public enum eApplicationIndex
    {
        idUnknown = -1,
        idDALDEVAN2D = 0,
        idDALDEVAN3D,
        idDALDEVANFloor,
        idDALDEVANFoundation,
        idDALDEVANFoot,
        idDALDEVANBase,
        idDALDEVANSection,
        idADAPT_Builder_RC,
        idADAPT_Builder_PT,
        idDALDEVANConnection,
        idDALDEVANFloorES,
        idADAPT_Builder_Foundation,
        idADAPT_PT_RC,
        idADAPT_RC_Plus,
        idADAPT_ABI,
        idADAPT_FELT,
    }

    //** the range should be [0 ... DALDEVAN_Applications.Max_DALDEVAN_Applications-1]
    public class DALDEVAN_Applications
    {
        /// <summary>
        /// idADAPT_FELT is 15, so this is 16: one slot for each index from 0 to 15, with idUnknown
        /// left out.
        /// </summary>
        public const int Max_DALDEVAN_Applications = (int)eApplicationIndex.idADAPT_FELT + 1;
        /// <summary>
        /// Entries are not stored in eApplicationIndex order (idDALDEVANConnection, which is 9,
        /// comes eighth), so a list position is neither an index nor a display order; look up by
        /// index through AppDictByNdx.
        /// </summary>
        public static List<DALDEVAN_App> AppList { get; private set; }
        public static Dictionary<string, DALDEVAN_App> AppDictByName { get; private set; }
        /// <summary>
        /// Looking up idUnknown with the indexer throws KeyNotFoundException, since it has no
        /// entry.
        /// </summary>
        public static Dictionary<eApplicationIndex, DALDEVAN_App> AppDictByNdx { get; private set; }
        static DALDEVAN_Applications()
        {
            // Display orders run from 1 to 16, and ADAPT-FELT takes Max_DALDEVAN_Applications (16)
            // as the last position.
            AppList = new List<DALDEVAN_App>() 
            { 
                new DALDEVAN_App("DALDEVAN-2D",                 eApplicationIndex.idDALDEVAN2D               , 6),
                new DALDEVAN_App("DALDEVAN-3D",                 eApplicationIndex.idDALDEVAN3D               , 1),
                new DALDEVAN_App("DALDEVANFloor",               eApplicationIndex.idDALDEVANFloor            , 3),
                new DALDEVAN_App("DALDEVANFoundation",          eApplicationIndex.idDALDEVANFoundation       , 4),
                new DALDEVAN_App("DALDEVANFoot",                eApplicationIndex.idDALDEVANFoot             , 9),
                new DALDEVAN_App("DALDEVANBase",                eApplicationIndex.idDALDEVANBase             , 8),
                new DALDEVAN_App("DALDEVANSection",             eApplicationIndex.idDALDEVANSection          , 7),
                new DALDEVAN_App("DALDEVANConnection",          eApplicationIndex.idDALDEVANConnection       , 5),
                new DALDEVAN_App("DALDEVANFloor ES",            eApplicationIndex.idDALDEVANFloorES          , 2),
                new DALDEVAN_App("ADAPT-Builder RC",        eApplicationIndex.idADAPT_Builder_RC     , 10),
                new DALDEVAN_App("ADAPT-Builder PT",        eApplicationIndex.idADAPT_Builder_PT     , 11),
                new DALDEVAN_App("ADAPT-Builder Foundation",eApplicationIndex.idADAPT_Builder_Foundation, 12),
                new DALDEVAN_App("ADAPT-PT/RC",             eApplicationIndex.idADAPT_PT_RC          , 13),
                new DALDEVAN_App("ADAPT-RC Plus",           eApplicationIndex.idADAPT_RC_Plus        , 14),
                new DALDEVAN_App("ADAPT-ABI",               eApplicationIndex.idADAPT_ABI            , 15),
                new DALDEVAN_App("ADAPT-FELT",              eApplicationIndex.idADAPT_FELT           , Max_DALDEVAN_Applications),
            };
            // ToDictionary throws on a repeated key, so every Name and every AppNdx in the list
            // must be unique, or the type fails to initialise on first use.
            AppDictByName = AppList.ToDictionary(x => x.Name, x => x);
            AppDictByNdx = AppList.ToDictionary(x => x.AppNdx, x => x);
        }
    }

    public class DALDEVAN_App
    {
        public string Name { get; private set; }
        public eApplicationIndex AppNdx { get; }
        public int DisplayOrder { get; }

        public DALDEVAN_App(string name, eApplicationIndex ndx, int displayOrder)
        {
            Name = name;
            AppNdx = ndx;
            DisplayOrder = displayOrder;
        }
    }
}
