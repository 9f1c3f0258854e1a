namespace WCF_ServiceLib.LicensingDashboard
{
    /// <summary>
    /// Holds the named-pipe address shared by the service host and its clients, so both sides must
    /// agree on it.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// This is the base address that the WCF pipe instructs its endpoing Host to adquire and call
        /// </summary>
        public const string BaseAddress = @"net.pipe://localhost/DALDEVANLicenseDashboard";
    }
}
