/*
 * Holds the servers found by discovery and the discovery outcome. Status stays Unknown unless
 * GetServerInfoAsync maps the returned code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RMS_WrapperLib
{
    public class RMSServers
    {
        public List<RMS_Server> ServerList { get; private set; } = new List<RMS_Server>();
        public eGetServerStatus Status { get; set; }

        public RMSServers()
        {
            Status = eGetServerStatus.Unknown;
        }

        public override string ToString()
        {
            var strSep = Environment.NewLine + " ";
            // Prints the status, then one indented server name per line.
            return string.Format("GetServerStatus={0}{1}", Status, strSep) + " " + string.Join(strSep, ServerList.Select(x => x.Name));
        }
    }
}
