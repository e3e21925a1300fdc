using System.Configuration;
using System.Reflection;

namespace Velverix.MediaSync.WpfClient40.Version
{
    public static class VersionInfo
    {
        /// <summary>
        /// The assembly's version with all four parts, e.g. 1.0.0.0.
        /// </summary>
        public static string VersionWithRevision
        {
            get { return typeof(VersionInfo).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// The MediaSync server's address, the HostUrl setting of App.config.
        /// </summary>
        public static string HostUrl
        {
            get { return ConfigurationManager.AppSettings["HostUrl"]; }
        }
    }
}
