using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace RMS_Wrapper
{
    public static class RMS_Wrapper
    {

        #region Common Definition
        /// <summary>
        /// Every DllImport below binds to this name, so a process that loads it must run as 64-bit.
        /// Changing this string moves all the imports together.
        /// </summary>
        private const string dllName = "lsapiw64.dll";

        /// <summary>
        /// This is the default capacity value; it is passed where no capacity is requested.
        /// </summary>
        public const int VLS_CAPACITY_NONE = 0;
        /// <summary>
        /// These are the option flags for the optionFlags argument of VLSdiscover.
        /// </summary>
        public const int VLS_DISC_NO_OPTIONS = 0;
        public const int VLS_ISSUE_COMMUTER_CODES = 1;

        #endregion

        #region 1.06.18.2 VLS return Code

        public const uint LS_SUCCESS = 0x00000000;
        public const uint VLS_NO_RESPONSE_TO_BROADCAST = 0x00000011;
        /// <summary>
        /// The LS_ codes sit in a high, flagged range, while the VLS_ codes are small values.
        /// Compare both kinds as uint, because a signed int would make the LS_ codes negative.
        /// </summary>
        public const uint LS_NO_SUCCESS = 0xC800100F;
        public const uint LS_NORESOURCES = 0xC8001007;
        /// <summary>
        /// Some values share a number with another constant, for example VLS_CALLING_ERROR and
        /// VLS_NO_MORE_FEATURES are 0x0b and 0x0a. Map results by exact value, not by range.
        /// </summary>
        public const uint VLS_CALLING_ERROR = 0x0b;
        public const uint VLS_NOT_SUPPORTED = 0x0000005B;
        public const uint VLS_NO_SERVER_FILE = 0x00000004;
        public const uint VLS_RESOURCE_LOCK_FAILURE = 0x00000085;
        public const uint VLS_NOT_SUPPORTED_IN_NONET_MODE = 0x00000081;
        public const uint VLS_NOT_SUPPORTED_IN_NET_ONLY_MODE = 0x00000059;
        public const uint VLS_APP_UNNAMED = 0x00000002;
        /// <summary>
        /// A feature enumeration loop can treat this code as its normal end condition rather than
        /// as a failure.
        /// </summary>
        public const uint VLS_NO_MORE_FEATURES = 0x0000000a;
        public const uint VLS_NO_SERVER_RUNNING = 0x00000005;
        public const uint VLS_NO_SERVER_RESPONSE = 0x0000000E;
        public const uint VLS_HOST_UNKNOWN = 0x00000003;
        public const uint VLS_BAD_SERVER_MESSAGE = 0x00000019;
        public const uint LS_NO_NETWORK = 0xC8001008;
        public const uint VLS_NO_SUCH_FEATURE = 0x00000012;

        #endregion

        #region Structure Length Definition

        private const int VLS_SERV_LOCALE_STR_LEN = 35;
        private const int VLS_SERV_VNDINFO_STR_LEN = 50;
        private const int VLS_SERV_PLATFORM_STR_LEN = 20;
        private const int VLS_SERV_UNUSED1_STR_LEN = 20;
        /// <summary>
        /// These lengths give the SizeConst of the inline ByValTStr buffers. The buffer size
        /// includes the terminating NUL, so a field marked "+ 1" holds one fewer visible character
        /// than its SizeConst.
        /// </summary>
        private const int VLS_MAXLEN = 64;
        private const int VLS_MAX_CPU_INFO_LEN = 1024;
        private const int VLS_MAX_UUID_LEN = 36;
        private const int VLS_CUSTOMEX_SIZE = 64;
        private const int VLS_MAXFEALEN = 64;
        private const int VLS_SITEINFOLEN = 150;
        private const int VLS_VENINFOLEN = 2000;
        private const int VLS_MAXCLLOCKLEN = 200;
        private const int VLS_MAXSRVLOCKLEN = 250;
        private const int VLS_MAXEIDLEN = 46;
        private const int VLS_MAX_LICENSE_HASH_LEN = 17;
        private const int VLS_LICENSE_STORAGE_MAXPATHLEN = 1024;
        /// <summary>
        /// This constant does not appear in any struct here; license_storage_unicode is marshalled
        /// as a pointer instead.
        /// </summary>
        private const int VLS_LICENSE_STORAGE_MAXPATHLEN_UNICODE = 256;

        /// <summary>
        /// These two are fixed byte counts, not computed from the struct layouts. If a field is
        /// added, removed or resized in VLSfeatureInfo or VLSlicenseInfo, check them against
        /// Marshal.SizeOf before passing them as a size.
        /// </summary>
        public const int VLSfeatureInfo_Size = 3500;
        public const int VLSlicenseInfo_Size = 4998;

        #endregion

        //#########################################################
        //#                                                       #
        //# Definition for VLScallback Function implementation    #
        //#                                                       #
        //#########################################################
        #region 1.06.17.2 VLScallback Function implemenation

        [StructLayout(LayoutKind.Sequential,Pack = 1, CharSet = CharSet.Ansi)]
        public struct VLSservInfo
        {
            /// <summary>
            /// Set structSz to the managed size of this struct before the call, for example with
            /// Marshal.SizeOf; the library reads it as an input.
            /// </summary>
            public int structSz;                    // [in] struct size
            public Int32 major_no;                   // [out] server version in usefull form
            public Int32 minor_no;
            public Int32 revision_no;
            public Int32 build_no;
            /// <summary>
            /// ByValTStr fields are fixed inline char arrays. On read, the string is cut at the
            /// first NUL, and on write, a longer value is truncated to SizeConst - 1 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SERV_LOCALE_STR_LEN)]
            public string locale;                     // [out] locale info about server 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SERV_VNDINFO_STR_LEN)]
            public string vendor_info;                // [out] vendor info about server
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SERV_PLATFORM_STR_LEN)]
            public string platform;                   // [out] platform where FNP is installed
            public Int32 lock_mask;                  // [out]server lock
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SERV_UNUSED1_STR_LEN)]// unused
            public string unused1;
            public Int32 unused2;                   // unused
            public VLStimeTamperInfo tmtmpr_info;       // [out] information from time  tamper detection 
            /// <summary>
            /// This struct is embedded by value and holds over a kilobyte of inline strings, so the
            /// servInfo size the library sees includes all of them.
            /// </summary>
            public VLSmachineID machine_id;
            /// <summary>
            /// The 64-bit tamper block comes after machine_id. Moving it breaks the byte offsets
            /// the library writes to.
            /// </summary>
            public VLStimeTamperInfo64 tmtmpr_info64;
        }

        /// <summary>
        /// The unsafe modifier is not needed by any field here, since all fields are marshalled
        /// normally.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1, CharSet = CharSet.Ansi)]
        public unsafe struct VLScustomEx
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_CUSTOMEX_SIZE)]
            public string customEx;
            public int    len;
        }

        /// <summary>
        /// This uses Pack = 1 with no padding, so the Int64 after structSz sits at byte offset 4.
        /// The native side must use the same packing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1)]
        public struct VLStimeTamperInfo
        {
            public int structSz;
            public Int64 lastTime;             //  ignore
            public Int64 currTime;             // current server time   
            public Int32 grace_period;          // tampering grace period (in seconds)      
            public Int32 percentViolationAllowed; // the max allowed percentage of tampering found (as time changes) while monitoring       
            public Int32 numViolationForError;    // the number of tampering violations which will result in error at request time       
            public Int32 numViolationFound;       // the number of actual tampering violations found while monitoring       
            public Int32 percentViolationFound;   // the percentage of actual tampering violations found while monitoring      
            public Int32 clkSetBackTime;       // the actual amount of time for clock being turned back Linux only    
        }

        /// <summary>
        /// This has the same shape as VLStimeTamperInfo, but the clock set-back value widens to
        /// Int64 as clkSetBackTime64.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1)]
        public struct VLStimeTamperInfo64
        {
            public Int32 structSz;
            public Int64 lastTime64;             //  ignore
            public Int64 currTime64;             // current server time   
            public Int32 grace_period;          // tampering grace period (in seconds)      
            public Int32 percentViolationAllowed; // the max allowed percentage of tampering found (as time changes) while monitoring       
            public Int32 numViolationForError;    // the number of tampering violations which will result in error at request time       
            public Int32 numViolationFound;       // the number of actual tampering violations found while monitoring       
            public Int32 percentViolationFound;   // the percentage of actual tampering violations found while monitoring      
            public Int64 clkSetBackTime64;       // the actual amount of time for clock being turned back Linux only    
        }

        [StructLayout(LayoutKind.Sequential,Pack = 1, CharSet = CharSet.Ansi)]
        public unsafe struct VLSmachineID
        {
            public Int32 id_prom;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXLEN)]
            public string ip_addr;                // IP (inet) address
            public Int32 disk_id;               // ID number of main disk
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXLEN)]
            public string host_name;              // name returned from gethostname
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXLEN)]
            public string ethernet;               // ID from hardware
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXLEN)]
            public string portserv_addr;          // RLM (inet) address 
            public Int32 custom;                // Customer selection
            public Int32 reserved;
            /// <summary>
            /// This is one ANSI byte inline, not a string.
            /// </summary>
            public char cpu_id;
            public VLScustomEx customEx;          // Custom Id that Vendor can specify at runtime 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXLEN)]
            public string hard_disk_serial;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAX_CPU_INFO_LEN + 1)]
            public string cpu_info;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAX_UUID_LEN + 1)]
            public string uuid;
            public Int32 unused2;
        }

        /// <summary>
        /// The Int32 date fields and their Int64 twins further down (birth_day64, death_day64) both
        /// carry the licence dates; read the 64-bit ones when a date can pass the 32-bit range.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1, CharSet = CharSet.Ansi)]
        public struct VLSfeatureInfo
        {
            /// <summary>
            /// The caller fills this in before VLSgetFeatureInfo; it tells the library how large a
            /// struct it was given.
            /// </summary>
            public Int32 structSz;                    // [in] struct size
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXFEALEN)]  // [out]
            public string feature_name;               // FEATURE name from CHKLIC
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXFEALEN )] //[out]
            public string version;                    // Current Version of lic
            public Int32 lic_type;                   // [out] node-locked, uncounted etc
            public Int32 trial_days_count;           // [out] The number of days trial licensing 
            public Int32 birth_day;                  // [out] lower start license date
            public Int32 death_day;                  // [out] highest expiration license date
            public Int32 num_licenses;               // [out] # of licenses for all
            public Int32 total_resv;                 // reserved for future use
            public Int32 lic_from_resv;              // # of license remaining 
            public Int32 qlic_from_resv;
            public Int32 lic_from_free_pool;
            public Int32 qlic_from_free_pool;
            public Int32 is_node_locked;             // [out] License is locked to the server info
            public Int32 concurrency;                // [out] Number of concurrent feature logins allowed
            public Int32 sharing_crit;               // [out] user, host, disp,display,
            public Int32 locking_crit;               // [out] The nubmer and types of lock became nessary to lsapi to manage the server
            public Int32 holding_crit;               // [out] This should always be 0 as server allow non-existant holding
            public Int32 num_subnets;                // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SITEINFOLEN)]// [out]
            public string site_license_info;          // [out] Site license information 
            public Int32 hold_time;                  // [out] Max minutes allowed to be holded
            public Int32 meter_value;                // [out] # of allowed checkouts
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_VENINFOLEN + 1)]// [out]
            public string vendor_info;                // [out] vendor vendor_info exposed in license underW interface
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXCLLOCKLEN)]// [out]
            public string cl_lock_info;               // [out]
            public Int32 key_life_time;              // [out]
            public Int32 sharing_limit;              // [out]
            public Int32 soft_num_licenses;          // [out]
            public Int32 is_standalone;              // [out] Always 0
            public Int32 check_time_tamper;          // [out]
            public Int32 is_additive;                // [out] Whether the add-on exist in FEATURE or 
            public Int32 isRedundant;                // [out] requires feature, Overdraft agent
            public Int32 majority_rule;              // [out]
            public Int32 num_servers;                // [out]
            public Int32 isCommuter;                 // [out] License is OD 
            public Int32 log_encrypt_level;          // [out]
            public Int32 elan_key_flag;              // [out]
            public Int32 conversion_time;            // [out] TRIAL EXPIRATION DURATION or CONVERSION DURATION
            public Int32 avg_queue_time;             // [out]
            public Int32 queue_length;               // [out]
            public Int32 tot_lic_reqd;               // [out]
            public Int32 isELMEnabled;               // [out] Enterprise license Management  
            public Int32 commuted_keys;              // [out] FEATURE KEY COMMUTED   
            public Int32 commuter_keys_left;         // [out] SERVER TO DEVICE         
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXSRVLOCKLEN)]// [out]
            public string server_locking_info;        // [out]
            public Int32 capacity_flag;              // [out]
            public UInt32 capacity;                   // [out]
            public UInt32 in_use_capacity_from_reserved; // [out]
            public UInt32 in_use_capacity_from_unreserved;// [out]
            public Int32 commuter_max_checkout_days;
            public Int32 grace_period_flag;
            public Int32 grace_period_calendar_days;
            public Int32 grace_period_elapsed_hours;
            public Int32 num_subnets2;
            public Int32 overdraft_flag;
            public Int32 overdraft_hours;
            public Int32 overdraft_users;
            public Int32 overdraft_users_in_use;
            public Int32 local_request_lockcrit_flag;// [out] activate local out-of-band
            public Int32 local_request_lockcrit_required;// [out]
            public Int32 local_request_lockcrit_float;// [out]
            public Int32 local_request_lockcrit_min_num;// [out]
            public Int32 isGraceLicense;             // [out]
            public Int32 license_version;            // [out]
            /// <summary>
            /// This is a single char, not a string. Under CharSet.Ansi it marshals as one byte, so
            /// every field after it depends on that one-byte width and on Pack = 1.
            /// </summary>
            public char plain_vendorInfo;            // [out] This is plain_vendor_info in VLSlicenseInfo.
            public Int32 trial_elapsed_hours;        // [out]
            public Int32 trial_execution_count;      // [out]
            public Int32 trial_calendar_period_left; // [out]
            public Int32 trial_elapsed_period_left;  // [out]
            public Int32 trial_executions_left;      // [out]
            public Int32 trial_current_status;       // [out]
            public Int32 vm_detection;               // [out]
            public Int64 birth_day64;                // [out] the date when the feature begins to be valid.
            public Int64 death_day64;                // [out] the date when the feature begins to expire.
            public Int64 grace_period_remaining;     // [out]
            public Int64 grace_period_expiry_date;   // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXEIDLEN)]
            public string eid;                        // [out]
            public Int32 pid;                        // [out]
            public Int32 fid;                        // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXEIDLEN)]
            public string aid;                        // [out]
            public Int32 cloud_usage_flag;           // [out]
            public Int32 lic_source;                 // [out]
            public Int64 activation_birth_time;      // [out]
            public Int64 activation_expiry_time;     // [out]
        }

        /// <summary>
        /// Unlike VLSfeatureInfo, most string buffers here carry "+ 1" and the dates are Int64 from
        /// the start. The field order also differs, for example isCommuter follows capacity, so do
        /// not copy offsets between the two structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential,Pack = 1, CharSet = CharSet.Ansi)]
        public struct VLSlicenseInfo
        {
            /// <summary>
            /// Set this to the struct size before calling VLSgetLicenseInfo or
            /// VLSgetLicenseInfoExt.
            /// </summary>
            public int structSz;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXFEALEN + 1)]  // [out]
            public string feature_name;               // FEATURE name from CHKLIC
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXFEALEN + 1)] //[out]
            public string version;                    // Current Version of lic
            public int lic_type;                   // [out] node-locked, uncounted etc
            public int trial_days_count;           // [out] The number of days trial licensing 
            public Int64 birth_day;                  // [out] lower start license date
            public Int64 death_day;                  // [out] highest expiration license date
            public int num_licenses;               // [out] # of licenses for all
            public int is_node_locked;             // [out] License is locked to the server info
            public int concurrency;                // [out] Number of concurrent feature logins allowed
            public int sharing_crit;               // [out] user, host, disp,display,
            public int locking_crit;               // [out] The nubmer and types of lock became nessary to lsapi to manage the server
            public int holding_crit;               // [out] This should always be 0 as server allow non-existant holding
            public int num_subnets;                // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_SITEINFOLEN + 1)]// [out]
            public string site_license_info;          // [out] Site license information 
            public int hold_time;                  // [out] Max minutes allowed to be holded
            public int meter_value;                // [out] # of allowed checkouts
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_VENINFOLEN + 1)]// [out]
            public string vendor_info;                // [out] vendor vendor_info exposed in license underW interface
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXCLLOCKLEN + 1)]// [out]
            public string cl_lock_info;               // [out]
            public int key_life_time;              // [out]
            public int sharing_limit;              // [out]
            public int soft_num_licenses;          // [out]
            public int is_standalone;              // [out] Always 0
            public int check_time_tamper;          // [out]
            public int is_additive;                // [out] Whether the add-on exist in FEATURE or 
            public int num_servers;                // [out] requires feature, Overdraft agent
            public int isRedundant;                // [out]
            public int majority_rule;              // [out]
            public int log_encrypt_level;          // [out]
            public int elan_key_flag;              // [out]
            public int conversion_time;            // [out] TRIAL EXPIRATION DURATION or CONVERSION DURATION
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXSRVLOCKLEN + 1)]// [out]
            public string server_locking_info;        // [out]
            public int capacity_flag;              // [out]
            public UInt32 capacity;                   // [out]
            public int isCommuter;                 // [out] License is OD 
            public int commuter_max_checkout_days;
            public int grace_period_flag;
            public int grace_period_calendar_days;
            public int grace_period_elapsed_hours;
            public int overdraft_flag;
            public int overdraft_hours;
            public int overdraft_users;
            public int local_request_lockcrit_flag;// [out] activate local out-of-band
            public int local_request_lockcrit_required;// [out]
            public int local_request_lockcrit_float;// [out]
            public int local_request_lockcrit_min_num;// [out]
            public int license_version;                // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_VENINFOLEN + 1)]// [out]
            public string plain_vendor_info;          // [out] plain text for vendor_info
            public int trial_elapsed_hours;        // [out]
            public int trial_execution_count;      // [out]
            public int trial_calendar_period_left; // [out]
            public int trial_elapsed_period_left;  // [out]
            public int trial_executions_left;      // [out]
            public int trial_current_status;       // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAX_LICENSE_HASH_LEN + 1)]//[out]
            public string license_hash;               // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_LICENSE_STORAGE_MAXPATHLEN + 1)]//[out]
            public string license_storage;            //[out]
            public int license_state;              // [out]
            public int license_precedence;         // [out]
            public int vm_detection;               // [out]
            /// <summary>
            /// This is marshalled as a pointer to a wide string, not an inline buffer. Its width in
            /// the layout therefore follows the process bitness, so it must match the 64-bit
            /// library named in dllName.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]//[out]
            public string license_storage_unicode;    // [out]
            public Int64 deferred_revocation_time;   // [out]
            public Int64 birth_day64;                // [out]
            public Int64 death_day64;                // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXEIDLEN)]
            public string eid;                        // [out]
            public Int32 pid;                        // [out]
            public Int32 fid;                        // [out]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VLS_MAXEIDLEN)]
            public string aid;                        // [out]
            public Int32 cloud_usage_flag;           // [out]
            public Int32 lic_source;                 // [out]
            public Int64 activation_birth_time;      // [out]
            public Int64 activation_expiry_time;     // [out]
        }

        #endregion

        //#########################################################
        //#                                                       #
        //# Definition for VLScallback Function implementation    #
        //#                                                       #
        //#########################################################
        #region 1.06.18 VLScallback Function implementation

        /// <summary>
        /// 1.06.18.1 VLSerrorHandle (Flag)
        /// This function is similar to LCERRORHANDLE(). All error-of-omission errors (packaging errors, etc), generate an error popup and halt the execution of the program. Errors of commission, i.e., those encountered at runtime, will generate an error code, which is returned to the caller via the lc_get_errno function. The routine to generate this error popup (or not) is based on the following scheme. 
        /// Default Behavior of VLselerrhandle(): No ErrorPopups, all errors returned via return code;
        /// 1.LS_ERRMSG_OFF : no error popups; this is a NOP 
        /// 2.LS_ERRMSG_PROCEXIT : no error popups; this is a NOP 
        /// </summary>
        /// <param name="flag">LS_ERRMSG_OFF
        /// LS_ERRMSG_ON
        /// LS_ERRMSG_PROCEXIT
        /// LS_ERRMSG_QUERY</param>
        /// <returns>LS_ERRMSG_OFF: previous state of error messages
        ///LS_ERRMSG_ON: previous state of error messages
        ///LS_ERRMSG_PROCEXIT: previous state of error messages
        ///LS_ERRMSG_QUERY: current state of error mess</returns>
        [DllImport(dllName)]
        public static extern uint VLSerrorHandle(int flag);

        /// <summary>
        /// 1.06.18.2 VLSinitialize ()
        /// The caller must initialize the library using VLSinitialize. All of the library functions for setting up the code structs, etc., depend on the library being initialized.
        /// </summary>
        /// <returns>VLS_SUCCESS</returns>
        [DllImport(dllName)]
        public static extern uint VLSinitialize();


        /// <summary>
        /// 1.06.18.3 VLScleanup ()
        /// The user must cleanup the library using VLScleanup. This function closes any open file pointers, frees all of the memory, leaving the library in an uninitialized state.
        /// </summary>
        /// <returns>VLS_SUCCESS</returns>
        [DllImport(dllName)]
        public static extern uint VLScleanup();


        /// <summary>
        /// Discovers if the specified feature is available for application license, returning a list of the servers for that feature.
        /// </summary>
        /// <param name="featureName">Name of the feature you want to discover including the vendor tag if using multiple vendors.</param>
        /// <param name="version">featNAME = "name[:version]" required version or NULL</param>
        /// <param name="reserved1">resrved Parameter</param>
        /// <param name="serverListLen">length of msgstr return string list</param>
        /// <param name="serverList">returned list of computers running the servers for the feature</param>
        /// <param name="optionFlags">VLS_DISC_NO_OPTIONS, VLS_ISSUE_COMMUTER_CODES</param>
        /// <returns>discovery status</returns>
        [DllImport(dllName)]
        public static extern uint VLSdiscover(
                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder featureName,
                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder reserved1,
                                            Int32 serverListLen,
                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder serverList,
                                            Int32 optionFlags,
                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder vendorList);


        /// <summary>
        /// Gets the server information returned from the license server.
        /// </summary>
        /// <param name="serverName">server name in the form port@hostname (and not just @hostname).</param>
        /// <param name="srvInfo">reference of VLSservInfo local variable</param>
        /// <param name="unused1">nullptr</param>
        /// <param name="unused2">0</param>
        [DllImport(dllName)]
        public static extern uint VLSgetServInfo([MarshalAs(UnmanagedType.LPStr)] StringBuilder serverName,
                                               ref VLSservInfo srvInfo,
                                               [MarshalAs(UnmanagedType.LPStr)] StringBuilder unused1,
                                               ref Int32 unused2);

        /// <summary>
        /// 1.06.18.7 VLSgetFeatureInfo ()
        /// Gets information about a specific feature.
        /// </summary>
        /// <param name="featureName">featName FEATURE name	from CHKLIC</param>
        /// <param name="version">version Current Version of lic</param>
        /// <param name="index">0 - based</param>
        /// <param name="unused1">resrved Parameter</param>
        /// <param name="featureInfo">License detail as a VLSFeatureInfo struct.</param>
        [DllImport(dllName)]
        public static extern uint VLSgetFeatureInfo([MarshalAs(UnmanagedType.LPStr)] StringBuilder featureName,
                                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
                                                                Int32 index,
                                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder unused1,
                                                                ref VLSfeatureInfo featureInfo);


        /// <summary>
        /// 1.06.18.9 VLSgetLicenseInfo ()
        /// Returns detailed information for a license. An application checks out a normal feature by calling LS_CHECKOUT. A license can also be checked out by calling VLSgetLicenseInfo. Note, however, unlike the LS_CHECKOUT function, using this function will not count against the license check.
        /// </summary>
        /// <param name="featureName">featName FEATURE name	from CHKLIC</param>
        /// <param name="version">version Current Version of lic</param>
        /// <param name="featureNdx">0 - based license feature index</param>
        /// <param name="licenseHash">output license hash parameter array</param>
        /// <param name="licenseHashLen">Lenght of the licenseHash parameter</param>
        /// <param name="licenseNdx">0 - based license SKU index</param>
        /// <param name="licenseInfo">returned license information</param>
        [DllImport(dllName)]
        public static extern uint VLSgetLicenseInfo(
                                                                       [MarshalAs(UnmanagedType.LPStr)] StringBuilder featureName,
                                                                       [MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
                                                                       Int32 featureNdx,
                                                                       [MarshalAs(UnmanagedType.LPStr)] StringBuilder licenseHash,
                                                                       Int32 licenseHashLen,
                                                                       Int32 licenseNdx,
                                                                       ref VLSlicenseInfo licenseInfo);

        /// <summary>
        /// This takes the same arguments as VLSgetLicenseInfo, plus a capacity value passed by
        /// reference.
        /// </summary>
        [DllImport(dllName)]
        public static extern uint VLSgetLicenseInfoExt(
                                                                           [MarshalAs(UnmanagedType.LPStr)] StringBuilder featureName,
                                                                           [MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
                                                                           ref Int32 capacity,
                                                                           Int32 featureNdx,
                                                                           [MarshalAs(UnmanagedType.LPStr)] StringBuilder licenseHash,
                                                                           Int32 licenseHashLen,
                                                                           Int32 licenseNdx,
                                                                           ref VLSlicenseInfo licenseInfo);

        /// <summary>
        /// 1.06.18.19 VLSsetContactServer ()
        /// This function sets a Contact Server to for servers on this client to contact when an IP address cannot be found for a server name SERVERNAME in a license file SERVER line or FEATURELINE. If the "this" parameter is supplied, setting it to the Contact Server will use this client's IP address as the IP address of the server name.
        /// In addition, you can specify an optional TCP port when you specify the Contact Server. Using this port for the netstat and result server can be useful for more complex firewall environments.
        /// </summary>
        /// <param name="serverName">The name of the Contact Server.This can be a string or NULL.  If  is NULL  any existing Contact Server setting for this client will be removed.</param>
        [DllImport(dllName)]
        public static extern uint VLSsetContactServer([MarshalAs(UnmanagedType.LPStr)] StringBuilder serverName);        //VLS_CONTACT_SERVER="{this|server|serverName}:portNumber"


        #endregion
    }
}

namespace RMS_WrapperLib
{
    #region Enum Definition
    /// <summary>
    /// This is a managed status for server discovery. The mapping from return codes to members is
    /// not defined here.
    /// </summary>
    public enum eGetServerStatus
    {
        /// <summary>
        /// Unknown is zero, so a default or uninitialised value of any of these enums reads as
        /// Unknown rather than Success.
        /// </summary>
        Unknown = 0,
        Success,
        NoResponseToBroadcast,
        ErrorRetrievingComputerNames,
        NoResources
    }

    public enum eGetServerDetail
    {
        Unknown = 0,
        Success,
        CallingError,
        NotSupported,
        NoServerFile
    }

    public enum eSetServerStatus
    {
        Unknown = 0,
        Success,
        CallingError,
        NoResources,
        ResourceLockFailure,
        NotSupportedInNoNetMode,
        NotSupportedInNetOnlyMode
    }

    /// <summary>
    /// The members roughly follow the VLS_ and LS_ return codes of feature lookups; the translation
    /// happens outside this type.
    /// </summary>
    public enum eGetFeaturesStatus
    {
        Unknown = 0,
        Success,
        CallingError,
        AppUnNamed,
        NoServerRunning,
        NoServerResponse,
        HostUnknown,
        NoServerFile,
        BadServerMessage,
        NoNetwork,
        NoResources,
        NoSuchFeature
    }
    #endregion
}
