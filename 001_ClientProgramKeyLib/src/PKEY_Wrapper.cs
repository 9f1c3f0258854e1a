/*
 * Declares the managed entry points into the native ClientProgramKey.dll and the integer codes
 * that go with them, plus string helpers for the text those calls write back. PKEY_getKeyId writes
 * a key ID through its ref argument. PKEY_getKey, PKEY_setKey and the three rus calls take a key
 * ID by value, and all but PKEY_getKey also take an application index and version. Text results
 * come back in caller-supplied StringBuilder buffers. FormatRawRUS cuts such a buffer at its first
 * null with TrimNulls, then pads it and splits it into three six-character groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace ClientProgramKeyLib
{
    public static class PKEY_Wrapper
    {
        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_getKeyId")]
        public static extern int PKEY_getKeyId(ref uint keyID);

        public const int LOCKCODE_Size = 32;
        public const int RUS_Size = 32;
        /// <summary>
        /// Equals Max_DALDEVAN_Applications (16), giving the two per-application arrays of
        /// PKEY_getKey one slot per eApplicationIndex value from 0 to 15.
        /// </summary>
        private const int idMAX = 16;
        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_getKey")]
        public static extern int PKEY_getKey(
          uint keyID,
          [MarshalAs(UnmanagedType.LPArray, SizeConst = idMAX)]int[] protectApplicationVersion,
          [MarshalAs(UnmanagedType.LPArray, SizeConst = idMAX)]int[] protectStatus,
          ref int pProtectType,
          [MarshalAs(UnmanagedType.I1)]ref bool extendedDataFlag,
          ref uint customValue);

        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_setKey")]
        public static extern int PKEY_setKey(uint keyID, int applicationID, int applicationVersion, int protectType);

        /// <summary>
        /// A StringBuilder marshalled as LPStr is passed as a writable buffer whose size comes from
        /// its Capacity, so the caller must size it before the call.
        /// </summary>
        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_LockingDataEx")]
        public static extern int PKEY_LockingDataEx(
            ref uint pLockSelector,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder sbLockCode,
            uint customValue);

        public enum INS_TYPE
        {
            /// <summary>
            /// 'driver not found' or the like
            /// </summary>
            Unknown = -2,
            None = -1,
            Standalone = 0,
            Network = 1,
            Server = 2,
            Demo = 3,
        }

        public enum PROT_STS
        {
            Unknown = -99999,
            /// <summary>un-installed</summary>
            UnInstalled = -1,
            /// <summary>not installed</summary>
            NotInstalled = 0,
            /// <summary>    installed</summary>
            Installed = 1,
        }

        public enum PROT_TYPE
        {
            Unknown = -99999,
            /// <summary>not programmed</summary>
            NotProgrammed = -1,
            /// <summary>standalone</summary>
            Standalone = 0,
            /// <summary>network</summary>
            Network = 1,
            /// <summary>reprogram to network</summary>
            ReprogramToNetwork = 2,
            //** It is possible to lock from 0 to 1 but it is NOT possible to lock from 1 to 0
            ReprogramToStandalone = 3
        }

        public enum PKSTS
        {
            AppNotImplemented = -15,
            AppOutOfRange = -14,
            MatchingKeyNotFound = -13,
            ProtectTypeMismatch = -12,
            InvalidFeatureBit = -11,
            FeatureBitAlreadyClear = -10,
            FeatureBitAlreadySet = -9,
            VersionsDiffer = -8,
            AppAlreadyUnInstalled = -7,
            AppNotInstalled = -6,
            UnInstalledUpgradeVer = -5,
            CurVer_GT_UpgradeVer = -4,
            CurVer_EQ_UpgradeVer = -3,
            MissingKeyOrDriver = -2,
            NoLicense = -1,
            /// <summary>
            /// Success - 1 makes this 0, which lies between the negative error codes and Success.
            /// </summary>
            Fail = PKEY_Wrapper.PKSTS.Success - 1,
            Success = 1,
        }

        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_rusPassword")]
        public static extern int PKEY_rusPassword(
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder sbRUSPassword,
            uint keyID,
            int applicationID,
            ref int applicationVersion,
            int protectType);

        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_rusUninstall")]
        public static extern int PKEY_rusUninstall(
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder sbRUSUninstall,
            uint keyID,
            int applicationID,
            ref int applicationVersion,
            int protectType);

        [DllImport("ClientProgramKey.dll", EntryPoint = "PKEY_rusReturnCode")]
        public static extern int PKEY_rusReturnCode(
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder sbRUSReturnCode,
            uint keyID,
            int applicationID,
            int applicationVersion,
            int protectType);

        /// <summary>'123456789ABCDEF0' >
        /// 
        /// 001234-56789A-BCDEF0  (left-padded with zeros to 18 characters, then split into three groups of 6)
        /// 
        /// 'rus' is a returned 'RUS' from calling PKEY_rusPassword, PKEY_rusUninstall, or PKEY_rusReturnCode.
        /// </summary>
        public static string FormatRawRUS(System.Text.StringBuilder sbRawRusPwd)
        {
            // TrimNulls edits the passed StringBuilder in place, so the caller's buffer also loses
            // everything from its first null on.
            string s_Raw = TrimNulls(sbRawRusPwd).ToString();
            if (s_Raw.Length < 6 * 3)
            {   // pad out to 18 characters
                // Left-pads with zeros: "ABC" gets fifteen zeros, giving 000000-000000-000ABC, and
                // an empty buffer gives 000000-000000-000000.
                s_Raw = new string('0', 6 * 3 - s_Raw.Length) + s_Raw;
            }
            // After padding the string has at least 18 characters, so all three Substring calls
            // are in range; any characters past the eighteenth are dropped.
            return s_Raw.Substring(0, 6) + "-" + s_Raw.Substring(6, 6) + "-" + s_Raw.Substring(12, 6);
        }

        /// <summary>
        /// Remove the first null and all characters after it.
        /// </summary>
        public static StringBuilder TrimNulls(this StringBuilder sb)
        {
            int nZoneWhereWeStartTrimming = 0;
            // Stops at the first null, or runs to sb.Length when there is none, in which case the
            // Remove below takes zero characters.
            for (nZoneWhereWeStartTrimming = 0; nZoneWhereWeStartTrimming < sb.Length; nZoneWhereWeStartTrimming++)
            {
                if (sb[nZoneWhereWeStartTrimming] == '\0')
                {
                    break;
                }
            }
            // For a buffer holding A, B, a null, then C, the loop stops at 2 and Remove(2, 2)
            // leaves "AB"; the same instance is returned, so calls can be chained.
            return sb.Remove(nZoneWhereWeStartTrimming, sb.Length - nZoneWhereWeStartTrimming);
        }
    }
}
