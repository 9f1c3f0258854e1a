using System.Collections.Generic;

namespace LicensingDashboard.Models.Sentinel.RMS
{
    /// <summary>
    /// Servers are equal when their upper-cased names match, so "host1" and "HOST1" count as the
    /// same server.
    /// </summary>
    public class OrderedServers_Comparer : IEqualityComparer<ServerRMS>
    {
        public bool Equals(ServerRMS x, ServerRMS y)
        {
            return x.ServerNameUC == y.ServerNameUC;
        }

        /// <summary>
        /// A constant hash puts every server in one bucket; set operations like Intersect still
        /// work but fall back to Equals on each pair, which grows quadratically.
        /// </summary>
        public int GetHashCode(ServerRMS obj)
        {
            //
            // Remember that only the Equals() function is being used in this Comparer
            // 
            return 1;
        }
    }
}
