namespace Velverix.MediaSync.WpfClient40.Properties
{
    /// <summary>
    /// Typed access to the texts of Localization.resx.
    /// </summary>
    internal class Localization
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Velverix.MediaSync.WpfClient40.Properties.Localization", typeof(Localization).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AppUpdate
        {
            get { return ResourceManager.GetString("AppUpdate", Culture); }
        }

        internal static string AppUpdateDirectory
        {
            get { return ResourceManager.GetString("AppUpdateDirectory", Culture); }
        }

        internal static string AppUpdateDownloadError
        {
            get { return ResourceManager.GetString("AppUpdateDownloadError", Culture); }
        }

        internal static string AppUpdateDownloading
        {
            get { return ResourceManager.GetString("AppUpdateDownloading", Culture); }
        }

        internal static string AppUpdateMessage
        {
            get { return ResourceManager.GetString("AppUpdateMessage", Culture); }
        }

        internal static string AuthorizationError
        {
            get { return ResourceManager.GetString("AuthorizationError", Culture); }
        }

        internal static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", Culture); }
        }

        internal static string CheckingConnection
        {
            get { return ResourceManager.GetString("CheckingConnection", Culture); }
        }

        internal static string DateChangedMessage
        {
            get { return ResourceManager.GetString("DateChangedMessage", Culture); }
        }

        internal static string DownloadingFiles
        {
            get { return ResourceManager.GetString("DownloadingFiles", Culture); }
        }

        internal static string EmptyPlaylist
        {
            get { return ResourceManager.GetString("EmptyPlaylist", Culture); }
        }

        internal static string EmptyPlaylistMessage
        {
            get { return ResourceManager.GetString("EmptyPlaylistMessage", Culture); }
        }

        internal static string FileDownloadingProgress
        {
            get { return ResourceManager.GetString("FileDownloadingProgress", Culture); }
        }

        internal static string Information
        {
            get { return ResourceManager.GetString("Information", Culture); }
        }

        internal static string No
        {
            get { return ResourceManager.GetString("No", Culture); }
        }

        internal static string NoConnection
        {
            get { return ResourceManager.GetString("NoConnection", Culture); }
        }

        internal static string NoCredentials
        {
            get { return ResourceManager.GetString("NoCredentials", Culture); }
        }

        internal static string NotActiveDevice
        {
            get { return ResourceManager.GetString("NotActiveDevice", Culture); }
        }

        internal static string OK
        {
            get { return ResourceManager.GetString("OK", Culture); }
        }

        internal static string PickDirectory
        {
            get { return ResourceManager.GetString("PickDirectory", Culture); }
        }

        internal static string PlayingErrorMessage
        {
            get { return ResourceManager.GetString("PlayingErrorMessage", Culture); }
        }

        internal static string PlayingFailed
        {
            get { return ResourceManager.GetString("PlayingFailed", Culture); }
        }

        internal static string PleaseWait
        {
            get { return ResourceManager.GetString("PleaseWait", Culture); }
        }

        internal static string SpecialLayer
        {
            get { return ResourceManager.GetString("SpecialLayer", Culture); }
        }

        internal static string SpecialLayerMessage
        {
            get { return ResourceManager.GetString("SpecialLayerMessage", Culture); }
        }

        internal static string Update
        {
            get { return ResourceManager.GetString("Update", Culture); }
        }

        internal static string UpdateSuccessful
        {
            get { return ResourceManager.GetString("UpdateSuccessful", Culture); }
        }

        internal static string Version
        {
            get { return ResourceManager.GetString("Version", Culture); }
        }

        internal static string Yes
        {
            get { return ResourceManager.GetString("Yes", Culture); }
        }
    }
}
