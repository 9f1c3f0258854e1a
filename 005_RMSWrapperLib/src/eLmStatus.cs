/*
 * Names the RMS_Wrapper return codes with LM_ names, one enum for each group of calls. Each
 * member's value is the wrapper's constant itself, so a uint result can be cast straight to the
 * enum. A code that no member lists stays a valid but unnamed enum value. The same constant can
 * appear in more than one enum.
 */
using static RMS_Wrapper.RMS_Wrapper;

namespace RMS_WrapperLib
{
    /// <summary>
    /// Return codes of VLSdiscover and VLSsetContactServer, named as the server calls see them.
    /// </summary>
    public enum eLmStatusServer : uint
    {
        LM_NO_ERROR = LS_SUCCESS,
        LM_NOBROADCASTRESPONSE = VLS_NO_RESPONSE_TO_BROADCAST,
        LM_COMM_ERROR = LS_NO_SUCCESS,
        LM_NO_RESOURCE = LS_NORESOURCES,
        /// <summary>
        /// VLS_CALLING_ERROR is LM_BAD_CHECKSUM in all three enums, so this code has the same name
        /// whichever call returned it.
        /// </summary>
        LM_BAD_CHECKSUM = VLS_CALLING_ERROR,
        LM_NOSERVSUPP = VLS_NOT_SUPPORTED_IN_NET_ONLY_MODE,
        LM_NOSERVICE = VLS_NOT_SUPPORTED_IN_NONET_MODE,
        LM_NO_SERV_CLIENT_ID = VLS_RESOURCE_LOCK_FAILURE
    }

    /// <summary>
    /// Return codes of VLSgetServInfo.
    /// </summary>
    public enum eLmStatusGsi : uint
    {
        LM_NO_ERROR = LS_SUCCESS,
        LM_BAD_CHECKSUM = VLS_CALLING_ERROR,
        LM_BADFUNC = VLS_NOT_SUPPORTED,
        LM_NOREAD = VLS_NO_SERVER_FILE
    }

    /// <summary>
    /// Return codes of VLSgetFeatureInfo.
    /// </summary>
    public enum eLmStatusGetFeat : uint
    {
        LM_NO_ERROR = LS_SUCCESS,
        LM_END_OF_LIST = VLS_NO_MORE_FEATURES,
        LM_BAD_CHECKSUM = VLS_CALLING_ERROR,
        LM_BADCONFIG = VLS_APP_UNNAMED,
        LM_NOSERVER = VLS_NO_SERVER_RUNNING,
        LM_SERVBADDATA = VLS_NO_SERVER_RESPONSE,
        LM_BADHOST = VLS_HOST_UNKNOWN,
        /// <summary>
        /// VLS_NO_SERVER_FILE is LM_NOREAD here as in eLmStatusGsi.
        /// </summary>
        LM_NOREAD = VLS_NO_SERVER_FILE,
        LM_BADNOSERVCALL = VLS_BAD_SERVER_MESSAGE,
        LM_NOCONNECTION = LS_NO_NETWORK,
        LM_NO_RESOURCE = LS_NORESOURCES,
        LM_NOFEATURE = VLS_NO_SUCH_FEATURE
    }
}
