/*
 * Describes one row of product keys that share an expiration date. It carries the product names, a
 * position index, the key IDs and a preformatted date string. Its expired and within-30-days flags
 * are recomputed from local DateTime.Now on each read.
 */
using System;
using System.Collections.Generic;
using LicensingDashboard.ViewModels.Key;

namespace LicensingDashboard.Models.SLS
{
    public class FlattenedProductKeysExpDate
    {
        public string ProductName { get; }
        public string ProductNameAbbrev2 { get; }
        public int Index { get; }
        /// <summary>
        /// True only for the row at index 0.
        /// </summary>
        public bool IndexIsZero => Index == 0;
        public string ExpirationStr { get; }
        public DateTime? Expiration { get; }

        public List<KeyIDViewModel> KeyIDs { get; set; }

        public FlattenedProductKeysExpDate(int index, string productName, string productNameAbbrev, DateTime? expDT,
          List<KeyIDViewModel> keyIDlist)
        {
            ProductName = productName;
            ProductNameAbbrev2 = productNameAbbrev;
            KeyIDs = keyIDlist;
            Expiration = expDT;
            // A missing date gives an empty string rather than null.
            ExpirationStr = expDT.HasValue ? expDT.Value.ToString("MMM d, yyyy") : string.Empty;
            Index = index;
        }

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
                // Expired dates are ruled out first, so the flag covers only the 30 days before
                // expiration. A date 10 days out gives a threshold 20 days ago, so it is true.
                if (Expiration.HasValue && !IsExpired)
                    return Expiration.Value.AddDays(-30) < DateTime.Now;
                return false;
            }
        }

    } //end class FlattenedProductKeysExpDate

} //end namespace LicensingDashboard.Models.SLS
