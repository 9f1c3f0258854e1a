// Stand-in for SLSLib, the vendor's cloud sign-in and subscription client (the maker's own, not
// published): its status and licence-type enums, with the names the dashboard uses.
namespace SLSLib
{
    public enum eRetStatus { Ok, InternalError, LicenseServiceError, RMSlicensePasserMismatch, ResetPasswordEmailError }

    public enum eSLSLicenseType
    {
        UNDEFINED,
        SINGLE_SEAT_NETWORK,
        STAND_ALONE_ID,
        ADVANCED_NETWORK_METERED_ID,
        ADVANCED_NETWORK_SUBSCRIPTION_ID,
        SINGLE_SEAT_ID,
        eExtSub,
        eNetwork,
        eStdAlone
    }
}
