/*
 * Groups key IDs that share one optional expiration date and derives expiry flags from that date
 * against local DateTime.Now.
 */
using LicensingDashboard.ViewModels.Key;
using System;
using System.Collections.Generic;

namespace LicensingDashboard.Models.SLS
{
    public class StandaloneLicenses
    {
        public string ExpirationStr { get; }
        public DateTime? Expiration { get; }

        public List<KeyIDViewModel> KeyIDs { get; set; }

        public bool IsExpired
        {
            get
            {
                if (!Expiration.HasValue)
                    return false;
                return Expiration < DateTime.Now;
            }
        }

        public bool WillExpire
        {
            get
            {
                // IsExpired is not consulted here, so this stays true after the date has passed as
                // well as in the 30 days before it.
                if (Expiration.HasValue)
                    return Expiration.Value.AddDays(-30) < DateTime.Now;
                return false;
            }
        }

        public StandaloneLicenses(DateTime? expDT, List<KeyIDViewModel> keyIDlist)
        {
            KeyIDs = keyIDlist;
            Expiration = expDT;
            // A missing date gives an empty string.
            ExpirationStr = expDT.HasValue ? expDT.Value.ToString("MMM d, yyyy") : string.Empty;
        }

    }
}
