/*
 * Immutable record of one authorizer, built only through the three factory methods: a key ID for
 * Key, a server name for Network, nothing extra for Subscription.
 */
using ZalriVan;

using ZalriVan.RegistryStore;

namespace LicensingDashboard.Models.Product.Auth
{
    public class AuthDetail
    {
        //Properties -------------------------------------
        public eLicenseTypeReg AuthType { get; private set;}
        public uint KeyID { get; private set; }
        public string ServerName { get; private set; }
        /// <summary>
        /// Valid only for Network entries; for other types ServerName is null and ToUpper throws
        /// NullReferenceException.
        /// </summary>
        public string ServerNameUC => ServerName.ToUpper();


        //ctor --------------------------------------------
        private AuthDetail(eLicenseTypeReg authType, uint keyIdent, string serverName)
        {
            this.AuthType = authType;

            // Only the field matching the type is set, so KeyID stays 0 and ServerName null
            // otherwise.
            switch (authType)
            {
                case eLicenseTypeReg.Network:
                    this.ServerName = serverName;
                    break;
                case eLicenseTypeReg.Key:
                    KeyID = keyIdent;
                    break;
            }
        }

        public static AuthDetail CreateKeyAuth(uint keyID)
        {
            return new AuthDetail(eLicenseTypeReg.Key, keyID, null);
        }

        public static AuthDetail CreateSLSauth()
        {
            return new AuthDetail(eLicenseTypeReg.Subscription, 0, null);
        }

        public static AuthDetail CreateRMSauth(string serverName)
        {
            return new AuthDetail(eLicenseTypeReg.Network, 0, serverName);
        }
    }
}
