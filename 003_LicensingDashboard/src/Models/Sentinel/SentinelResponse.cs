/*
 * Carries a Sentinel request back together with its result. Depending on which constructor built
 * it, the result is either a key status or a USB key list.
 */
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel.USB;

namespace LicensingDashboard.Models.Sentinel
{
    /// <summary>
    /// Response from the License Server
    /// </summary>
    public class SentinelResponse
    {
        public SentinelRequest Rqst { get; set; }
        public int       ApplVersion { get; set; }
        public PKEY_Wrapper.PKSTS Status { get; set; }
        public string ReturnCode { get; set; }
        /// <summary>
        /// This is set only by the USB constructor and is null otherwise. Neither constructor sets
        /// ApplVersion or ReturnCode.
        /// </summary>
        public USBKeyList USBKeys { get; }

        public SentinelResponse(SentinelRequest rqst, PKEY_Wrapper.PKSTS sts)
        {
            Rqst = rqst;
            Status = sts;
        }

        public SentinelResponse(SentinelRequest rqst, USBKeyList usbKeys)
        {
            Rqst = rqst;
            USBKeys = usbKeys;
        }
    }
}
