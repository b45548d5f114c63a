/*
 * Compares and normalizes System.Version values. Both versions are padded with zero parts to a
 * full four-part form before a part-by-part comparison. Normalize pads or trims a dotted string to
 * exactly three parts, and results that do not parse throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Configurer.CommonObjects.Firmware
{
    public static class VersionChecker
    {
        /// <summary>
        /// Both versions are padded to four parts, then compared in order, the first differing part
        /// deciding: max 1.5 against current 2.0 gives true.
        /// </summary>
        public static bool IsCurrentVersionEqualOrHigher(
            Version maxAvailableVersion,
            Version currentVersion)
        {
            // Version.ToString emits only the parts that were set, so a two-part 1.5 becomes "1.5"
            // and is padded here to 1.5.0.0.
            var maxVer = PatternToMinVersion(maxAvailableVersion.ToString());
            var curVer = PatternToMinVersion(currentVersion.ToString());

            return IsVersionEqualOrHigher(maxVer, curVer);
        }

        /// <summary>
        /// Splits on dots, appends three zeros and keeps the first four parts, so "2" becomes
        /// 2.0.0.0.
        /// </summary>
        private static Version PatternToMinVersion(string pattern)
        {
            var splited = pattern
                .Split('.')
                .Concat(new List<string>() { "0", "0", "0" })
                .Take(4);

            var result = from x in splited
                select x == "0" ? "0" : x;

            var builder = new StringBuilder();
            foreach (var item in result)
            {
                builder.Append(item);
                builder.Append('.');
            }

            // The exception message is the literal parameter name, not the bad input.
            if (!Version.TryParse(builder.ToString().TrimEnd('.'), out var version))
                throw new ArgumentException(nameof(pattern));

            return version;
        }

        public static Version Normalize(string pattern)
        {
            var splited = pattern
                .Split('.')
                .Concat(new List<string>() { "0", "0" })
                .Take(3);

            var result = from x in splited
                         select x == "0" ? "0" : x;

            var builder = new StringBuilder();
            foreach (var item in result)
            {
                builder.Append(item);
                builder.Append('.');
            }

            if (!Version.TryParse(builder.ToString().TrimEnd('.'), out var version))
                throw new ArgumentException(nameof(pattern));

            return version;
        }
        
        private static bool IsVersionEqualOrHigher(Version maxAvailableVersion, Version currentVersion)
        {
            // A current-version part of 65535 or -1 counts as equal to any value, so the next part
            // decides.
            bool IsAsteriskOrEmpty(int value) => value == 65535 || value == -1;
            int Compare(int current, int max) => IsAsteriskOrEmpty(current) ? 0 : current.CompareTo(max);

            // If every part compares 0, FirstOrDefault yields 0 and the result is true. Current
            // 1.4 against max 1.5 stops at the minor part with -1 and gives false.
            return new[]
            {
                Compare(currentVersion.Major, maxAvailableVersion.Major),
                Compare(currentVersion.Minor, maxAvailableVersion.Minor),
                Compare(currentVersion.Build, maxAvailableVersion.Build),
                Compare(currentVersion.Revision, maxAvailableVersion.Revision)
            }.FirstOrDefault(order => order != 0) >= 0;
        }
    }
}
