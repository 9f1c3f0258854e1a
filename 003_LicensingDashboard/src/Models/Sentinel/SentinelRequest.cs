/*
 * Describes one unit of work for SentinelQueue: a request type fixed at construction, plus the
 * fields that type's handler reads. Requests are built only through static factories, each of
 * which fills just the fields its handler uses.
 */
using ClientProgramKeyLib;
using LicensingDashboard.Models.Sentinel.RMS;
using LicensingDashboard.Models.Sentinel.USB;

namespace LicensingDashboard.Models.Sentinel
{
    public class SentinelRequest
    {
        public eSentinelRqst RqstType { get; private set; }
        public eGetUSBkeysRequestor GetUSBKeysRequestor { get; private set; }

        public ServerRMS RMSServer { get; set; }

        public string RUSstr { get; set; }
        public USBProduct Product { get; set; }
        public uint KeyID { get; set; }
        public PKEY_Wrapper.PROT_TYPE KeyType { get; set; }
        public eApplicationIndex ApplicationIndex { get; set; }

        public int ApplVersion { get; set; }

        /// <summary>
        /// Rejects Unknown so that every request maps to a handler. ApplicationIndex starts as
        /// idUnknown, which setKey treats as not specified.
        /// </summary>
        private SentinelRequest(eSentinelRqst rqst)
        {
            if (rqst == eSentinelRqst.Unknown)
                throw new System.ArgumentException();
            RqstType = rqst;
            ApplicationIndex = eApplicationIndex.idUnknown;
        }

        public static SentinelRequest GetAllRMSservers()
          => new SentinelRequest(eSentinelRqst.AllRMSServers);

        public static SentinelRequest GetServerFeatures(ServerRMS rmsServer)
          => new SentinelRequest(eSentinelRqst.RMSServerFeatures)
          {
              RMSServer = rmsServer,
          };

        public static SentinelRequest GetLockingCodes()
          => new SentinelRequest(eSentinelRqst.USBGetLockingCodes);

        public static SentinelRequest UnInstall(string rusPwd, USBProduct prod, uint keyID, PKEY_Wrapper.PROT_TYPE keyType)
          => new SentinelRequest(eSentinelRqst.USBrusUnInstall)
          {
              KeyID = keyID,
              RUSstr = rusPwd,
              Product = prod,
              KeyType = keyType
          };

        /// <summary>
        /// Both overloads produce USBgetKeys. The queue does not read the requestor or the product
        /// itself; they travel in the SentinelResponse built from this request.
        /// </summary>
        public static SentinelRequest GetUSBKeys()
          => new SentinelRequest(eSentinelRqst.USBgetKeys)
          {
              GetUSBKeysRequestor = eGetUSBkeysRequestor.None
          };

        public static SentinelRequest GetUSBKeys(eGetUSBkeysRequestor requestor, USBProduct prod)
          => new SentinelRequest(eSentinelRqst.USBgetKeys)
          {
              GetUSBKeysRequestor = requestor,
              Product = prod
          };

        public static SentinelRequest Password(string rusPwd, USBProduct prod, uint keyID, PKEY_Wrapper.PROT_TYPE keyType)
          => new SentinelRequest(eSentinelRqst.USBrusPassword)
          {
              RUSstr = rusPwd,
              Product = prod,
              KeyID = keyID,
              KeyType = keyType
          };

        /// <summary>
        /// KeyType is left at its default, and that value is sent to PKEY_rusReturnCode.
        /// </summary>
        public static SentinelRequest GetReturnCode(USBProduct prod, uint keyID)
          => new SentinelRequest(eSentinelRqst.USBrusReturnCode)
          {
              Product = prod,
              KeyID = keyID
          };

        /// <summary>
        /// This is the only factory that sets ApplicationIndex, which setKey requires. Product must
        /// also be set, because the handler's log line reads Product.ApplicationIndex.
        /// </summary>
        public static SentinelRequest SetKey(USBProduct prod, eApplicationIndex appNdx, int applVersion, uint keyID, PKEY_Wrapper.PROT_TYPE keyType)
          => new SentinelRequest(eSentinelRqst.USBsetKey)
          {
              Product = prod,
              ApplicationIndex = appNdx,
              ApplVersion = applVersion,
              KeyID = keyID,
              KeyType = keyType
          };

        /// <summary>
        /// Appends the server name only for RMSServerFeatures; every other type prints just its
        /// enum name.
        /// </summary>
        public override string ToString()
        {
            var more = RqstType == eSentinelRqst.RMSServerFeatures ? " for " + RMSServer.ServerName : string.Empty;
            return RqstType.ToString() + more;
        }


    } //end class SentinelRequest

} //end namespace LicensingDashboard.Models.Sentinel
