/*
 * Wraps another exception, using the given loc string as its message.
 */
using System;

namespace LicensingDashboard.Models.Sentinel {

    public class SentinelException : Exception {
        public SentinelException(string loc, Exception ex) : base(message:loc, innerException:ex){ }
    }
}
