namespace Velverix.MediaSync.WpfClient40.Code
{

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using Velverix.MediaSync.WpfClient40.Properties;
    using Velverix.MediaSync.WpfClient40.Version;
    using log4net;
    using global::WpfClient40.DB.Entities;

    class FileManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const int FILE_STATS_INTERVAL = 5;

        private SimpleCipher cipher;
        private UpdateManager updateManager;

        public static string MediaPath
        {
            get { return Settings.Default.MediaPath + "\\media"; }
        }
        private readonly long FREE_MEGABYTES_LIMIT = 200;
        private readonly long AVERAGE_FILE_SIZE = 25;
        public FileManager(UpdateManager updateManager)
        {
            this.updateManager = updateManager;
            cipher = new SimpleCipher();
        }

        private Boolean DownloadMedia(MediaEntity media)
        {
            updateManager.FileDownloading();

            Log.Debug("Downloading " + media.FileName);
            if (IsEnoughSpace())
            {
                string filePath = GetMediaFilePath(media.FileName);
                if (filePath == null)
                {
                    Log.Warn("Invalid file name: " + media.FileName);
                    return false;
                }

                string token = Settings.Default.Token;
                string address = VersionInfo.HostUrl + "/update?token=" + token + "&filename=" + Uri.EscapeDataString(media.FileName);
                Byte[] downloadedData;
                using (WebClient client = new WebClient())
                {
                    if(!String.IsNullOrEmpty(Settings.Default.ProxyServer) && !String.IsNullOrEmpty(Settings.Default.ProxyPort))
                    {
                        WebProxy proxy = new WebProxy(Settings.Default.ProxyServer + ":" + Settings.Default.ProxyPort);
                        client.Proxy = proxy;
                    }

                    downloadedData = client.DownloadData(address);
                }

                Log.Debug("Finished downloading");
                // Hash is taken over the plain downloaded bytes, and only matching data is
                // encrypted and written, so a bad download leaves no file and is retried on the
                // next update.
                string hash = downloadedData.GetMd5Hash();

                if (media.Hash.Equals(hash))
                {
                    Byte[] encryptedData = cipher.Encrypt(downloadedData);
                    File.WriteAllBytes(filePath, encryptedData);
                    return true;
                }
                else
                {
                    Log.Warn("Wrong hash!");
                }
            }
            return false;
        }

        public int UpdateMediaFiles(List<MediaEntity> list, MainWindow mainWindow)
        {
            int downloadedFiles = 0;
            if (list != null)
            {
                if (!Directory.Exists(MediaPath))
                {
                    Directory.CreateDirectory(MediaPath);
                }

                HashSet<string> fileNames = new HashSet<string>();
                foreach (string filePath in Directory.GetFiles(MediaPath))
                {
                    fileNames.Add(filePath.Split('\\').Last());
                }

                foreach (MediaEntity media in list)
                {
                    if(fileNames.Contains(media.FileName))
                    {
                        downloadedFiles++;
                    }
                }

                int alreadyDownloaded = downloadedFiles;

                foreach (MediaEntity media in list)
                {
                    if (!fileNames.Contains(media.FileName))
                    {
                        // Progress counts only files that are missing; with 10 listed and 4
                        // present, the first download shows 1 of 6.
                        mainWindow.playerView.Message = string.Format(Localization.FileDownloadingProgress, downloadedFiles - alreadyDownloaded + 1, list.Count - alreadyDownloaded);

                        if (DownloadMedia(media))
                        {
                            downloadedFiles++;

                            // Stats are posted every FILE_STATS_INTERVAL files by total count,
                            // including files present before, so with 3 present the post comes
                            // after the second new download.
                            if (downloadedFiles % FILE_STATS_INTERVAL == 0)
                            {
                                UpdateManager.PostFileStats(downloadedFiles);
                            }
                        }
                    }
                }
            }
            return downloadedFiles;
        }

        public void CleanFiles(List<MediaEntity> media, List<MediaEntity> message)
        {
            HashSet<string> fileNames = new HashSet<string>();
            foreach (string filePath in Directory.GetFiles(MediaPath))
            {
                fileNames.Add(filePath.Split('\\').Last());
            }

            foreach (MediaEntity entity in media)
            {
                fileNames.Remove(entity.FileName);
            }

            foreach (MediaEntity entity in message)
            {
                fileNames.Remove(entity.FileName);
            }

            foreach (String fileName in fileNames)
            {
                // Deletes every file in the folder that is neither in the media list nor the
                // message list.
                File.Delete(MediaPath + "\\" + fileName);
            }
        }

        private static string GetMediaFilePath(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }
            string basePath = Path.GetFullPath(MediaPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // Rejects names that resolve outside the media folder, such as through "..", or to the
            // folder itself.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
            {
                return null;
            }
            return fullPath;
        }

        public bool IsEnoughSpace()
        {
            String directory = Path.GetFullPath(MediaPath);
            // Both limits are in megabytes, since GetTotalFreeSpace divides by 1048576; at least
            // 225 MB must be free.
            return GetTotalFreeSpace(directory) >= FREE_MEGABYTES_LIMIT + AVERAGE_FILE_SIZE;
        }

        private long GetTotalFreeSpace(String path)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && path.StartsWith(drive.Name))
                {
                    // Whole megabytes, rounded down.
                    return drive.AvailableFreeSpace / 1048576;
                }
            }
            // -1 when no ready drive matches the path, which always fails the space check.
            return -1;
        }
    }
}
