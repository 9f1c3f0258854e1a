/*
 * Holds one license's type, product names, seat count and optional expiration date, and derives
 * from that date, against local DateTime.Now, whether it has passed or falls within the next 90
 * days.
 */
using System;
using SLSLib;

namespace LicensingDashboard.Models.SLS
{
    public class ExpiringLicense
    {
        public eSLSLicenseType LicenseType { get; }
        public string ProductNameAbbrev2 { get; }
        public string ProductName { get; }
        public string ExpirationStr { get; }
        public DateTime? Expiration { get; }

        /// <summary>
        /// A license without a date counts as never expiring.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                if (!Expiration.HasValue)
                    return false;
                return Expiration < DateTime.Now;
            }
        }

        /// <summary>
        /// True only from 90 days before expiration until the date passes. A date 60 days out gives
        /// a threshold 30 days ago, so true; a date 100 days out gives false.
        /// </summary>
        public bool WillExpire
        {
            get
            {
                if (Expiration.HasValue)
                    return Expiration.Value.AddDays(-90) < DateTime.Now && !IsExpired;
                return false;
            }
        }

        public int TotalSeats { get; }

        public ExpiringLicense(eSLSLicenseType licenseType, string prodName, string abbrev2, DateTime? expDT, int totalSeats)
        {
            LicenseType = licenseType;
            ProductName = prodName;
            ProductNameAbbrev2 = abbrev2;
            Expiration = expDT;
            // With no date, ExpirationStr stays null.
            if (expDT.HasValue)
                ExpirationStr = expDT.Value.ToString("MMM d, yyyy");
            TotalSeats = totalSeats;
        }

    } //end class ExpiringLicense

} //end namespace LicensingDashboard.Models.SLS
