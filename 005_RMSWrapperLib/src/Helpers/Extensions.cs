using System;

namespace RMS_WrapperLib.Helpers
{
    public static class Extensions
    {
        /// <summary>
        /// Wraps the text in double quotes without escaping any quotes inside it.
        /// </summary>
        public static string Dq(this string src)
        {
            return "\"" + src + "\"";
        }

        /// <summary>
        /// Converts a string to a System.Version object. If a complete version number
        /// cannot be parsed from the string, this method returns a Version
        /// with just Major, Minor, Build, and Revision properties set. The method
        /// never returns null (Nothing in Visual Basic).
        /// </summary>
        /// <param name="inpVersion">A string containing a version number to convert.</param>
        /// <returns>
        /// An object whose value is represented by inpVersion.
        /// </returns>
        public static Version ToVersion(this string inpVersion)
        {
            string version = inpVersion;

            // Trailing dots are stripped, so "5.2." is read as "5.2", and an empty or dots-only
            // string becomes version 1.0.0.0.
            while (version.EndsWith("."))
                version = version.Substring(0, version.Length - 1);

            if (version.Length == 0)
                version = "1";

            int versionNumSubParts = version.Split('.').Length;
            // Version must have Major.Minor.Build.Revision
            // '.' is delimiter
            for (var ndx = versionNumSubParts; ndx < 4; ndx++)
                version += ".0";

            return new Version(version);
        }

        /// <summary>
        /// Compares Major, then Minor, Build and Revision in turn, and returns only -1, 0 or 1.
        /// </summary>
        public static int VersionCompare(this Version inst, Version value)
        {
            // Compare Major Versions
            if (inst.Major < value.Major)
                return -1;
            // Compare Major Versions
            if (inst.Major > value.Major)
                return 1;

            // Must be same Major Version
            // Compare Minor Versions
            if (inst.Minor < value.Minor)
                return -1;
            // Compare Minor Versions
            if (inst.Minor > value.Minor)
                return 1;

            // Must be same Minor Version
            // Compare Build Versions
            if (inst.Build < value.Build)
                return -1;
            // Compare Build Versions
            if (inst.Build > value.Build)
                return 1;

            // Must be same Build Version
            // Compare Revision Versions
            if (inst.Revision < value.Revision)
                return -1;
            // Compare Revision Versions
            if (inst.Revision > value.Revision)
                return 1;

            // Must be the same version
            return 0;
        }

    }
}
