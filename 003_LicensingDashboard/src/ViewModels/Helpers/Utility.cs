/*
 * Two static helpers. One gives a sort rank for two-letter product codes. The other gives the date
 * the running assembly file was last written, as a DateTime or as a day-month-year string.
 */
using System;
using System.IO;
using System.Reflection;

namespace LicensingDashboard.ViewModels.Helpers
    {
    public static class Utility
        {
        /// <summary>
        /// Extension method that returns a fixed sort rank. The ten listed codes map to 1 through
        /// 10 in the order shown, for example "FD" gives 4. Any other string, including null, falls
        /// to the default and gets 99, so it sorts after all of them.
        /// </summary>
        public static int DisplayOrder(this string productAbbrev2)
            {
            switch (productAbbrev2)
                {
                case "3D":
                    return 1;
                case "ES":
                    return 2;
                case "FL":
                    return 3;
                case "FD":
                    return 4;
                case "CN":
                    return 5;
                case "RC":
                    return 6;
                case "2D":
                    return 7;
                case "SE":
                    return 8;
                case "RB":
                    return 9;
                case "RF":
                    return 10;

                default:
                    return 99;
                }
            }

        public static DateTime GetAssyBuildDT()
            {
            // The build date is read as the last write time, in local time, of the executing
            // assembly's file.
            return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
            }

        public static string GetAssyBuildDTstr()
            {
            // Gives a two-digit day, the month name abbreviated in the current culture, and a
            // four-digit year, joined by dashes.
            return GetAssyBuildDT().ToString("dd-MMM-yyyy");
            }
        }
    }
