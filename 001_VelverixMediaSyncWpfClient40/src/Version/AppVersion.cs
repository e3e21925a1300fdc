/*
 * Parses dotted version strings into integer parts and compares them part by part, so 1.2.10 is
 * newer than 1.2.9; CurrentVersion builds one from the assembly version.
 */
using System;
using System.Linq;

namespace Velverix.MediaSync.WpfClient40.Version
{
    /// <summary>
    /// A dotted version such as 1.2.10; parts are compared as numbers, a missing part counts as 0.
    /// </summary>
    public class AppVersion
    {
        private readonly int[] parts;

        public AppVersion(string version)
        {
            // A null string becomes empty, and any part that is not an int, including an empty
            // one, becomes 0, so "1.x" gives [1, 0].
            parts = (version ?? string.Empty).Split('.').Select(p =>
            {
                int number;
                return int.TryParse(p.Trim(), out number) ? number : 0;
            }).ToArray();
        }

        public static AppVersion CurrentVersion
        {
            get { return new AppVersion(VersionInfo.VersionWithRevision); }
        }

        public bool IsNewerThan(AppVersion other)
        {
            int length = Math.Max(parts.Length, other.parts.Length);
            for (int i = 0; i < length; i++)
            {
                int mine = i < parts.Length ? parts[i] : 0;
                int theirs = i < other.parts.Length ? other.parts[i] : 0;
                if (mine != theirs)
                {
                    return mine > theirs;
                }
            }
            return false;
        }
    }
}
