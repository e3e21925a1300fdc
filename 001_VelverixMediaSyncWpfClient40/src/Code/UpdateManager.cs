/*
 * Runs one synchronisation pass between the device and the media server and provides the REST
 * calls that pass needs. DoWork first authorizes, which may register the device by PIN and refresh
 * the token. It then pulls an update and writes its media, messages, schedule, playlists, layers
 * and device settings into the local database and Settings. After that it optionally downloads
 * files, posts history and checks the licence dates. The static helpers share one cipher instance
 * and the token kept in Settings. CheckResponseErrors turns each server reply into an
 * UpdateException code that callers branch on.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Collections.Generic;

using log4net;
using log4net.Appender;

using RestSharp;
using Hardcodet.Wpf.TaskbarNotification;

using WpfClient40.DB.Entities;
using Velverix.MediaSync.WpfClient40.Models;
using Velverix.MediaSync.WpfClient40.Version;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Properties;

namespace Velverix.MediaSync.WpfClient40.Code
{
    class UpdateManager
    {
        /// <summary>
        /// Logger for the update flow; PostLogs also reads it to find the rolling log file to
        /// upload.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Sent as the updateType parameter of every update request.
        /// </summary>
        public static readonly int UPDATE_TYPE = 2;
        /// <summary>
        /// Shared by all instances and static calls to encrypt and decrypt the stored password,
        /// device id and the LastDate and ValidityDate tick values.
        /// </summary>
        static SimpleCipher cipher = new SimpleCipher();

        readonly MainWindow mainWindow;
        /// <summary>
        /// Keeps the download balloon to one per download pass; DoWork clears it before downloading
        /// and FileDownloading sets it.
        /// </summary>
        bool showedDownloadBalloon;

        public UpdateManager(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// The order is fixed: Authorize must run before anything that needs the token, and queued
        /// likes go out before the update request. LastDate is stamped before the validity check at
        /// the end. scheduleFullUpdate collects every change that requires the player, playlist and
        /// filter views to reload. downloadFiles can still be turned off by the server's download
        /// hours.
        /// </summary>
        public void DoWork(bool downloadFiles)
        {
            mainWindow.playerView.Message = Localization.Update;

            string token = Authorize();
            PostQueuedLikes(token);
            Update update = GetUpdate(token);

            // Stores the current time encrypted; CheckValidity later refuses to run if the clock
            // reads earlier than this stamp.
            Settings.Default.LastDate = cipher.Encrypt(DateTime.Now.Ticks.ToString());

            // A version name is stored only when the server reports a new version and it is really
            // newer than the running one; otherwise the stored name is cleared.
            if (update.NewVersion)
            {
                AppVersion currentVersion = AppVersion.CurrentVersion;
                AppVersion newVersion = new AppVersion(update.Version);
                if (newVersion.IsNewerThan(currentVersion))
                {
                    Settings.Default.NewVersionName = update.Version;
                }
                else
                {
                    Settings.Default.NewVersionName = string.Empty;
                }
            }
            else
            {
                Settings.Default.NewVersionName = string.Empty;
            }

            FileManager fileManager = new FileManager(this);

            bool scheduleFullUpdate = false;

            // Each section below replaces local data only when the server sent it; a null section
            // means unchanged.
            if (update.MusicClimates != null)
            {
                DbAdapter.AddMusicClimates(update.MusicClimates);
            }

            if (update.MediaList != null)
            {
                DbAdapter.ReplaceMedia(update.MediaList);
                scheduleFullUpdate = true;
            }
            else
            {
                // The later download, cleanup and playlist lookups need the full list, so the
                // stored media stands in when the server omitted it.
                update.MediaList = DbAdapter.GetMedia();
            }

            if (update.MessageList != null)
            {
                DbAdapter.ReplaceMessage(update.MessageList);
                scheduleFullUpdate = true;
            }
            else
            {
                update.MessageList = DbAdapter.GetMessage();
            }

            if (update.FavoriteMedia != null)
            {
                DbAdapter.SetAsFavourites(update.FavoriteMedia);
                // Favourites are requested only while GetFavoriteMedia is set, so receiving them
                // turns the request off for later passes.
                Settings.Default.GetFavoriteMedia = false;
            }

            Settings.Default.HashCode = update.HashCode;

            if (update.Schedule != null)
            {
                // If the user changed the default playlist locally after the server's last edit,
                // the local choice wins. It is written into the incoming schedule and reported
                // back to the server.
                if (update.Schedule.EditDefaultPlaylistDate < Settings.Default.PlaylistEditDate)
                {
                    long playlistId = Settings.Default.DefaultPlaylistId;
                    update.Schedule.DefaultPlaylist = playlistId;
                    PostDevicePlaylist(playlistId);
                }

                // A schedule is rewritten when other data already changed or when CheckSchedule
                // finds it differs from the stored one.
                if (scheduleFullUpdate || !DbAdapter.CheckSchedule(update.Schedule))
                {
                    DbAdapter.ReplaceSchedule(update.Schedule);
                    scheduleFullUpdate = true;

                    if (update.Schedule.DefaultPlaylist != Settings.Default.DefaultPlaylistId)
                    {
                        // Switching to a new default playlist is allowed only if its Properties
                        // equal EMPTY, or nothing is playing, or at least one of its files already
                        // exists on disk. Otherwise the current playback continues and the change
                        // is only logged.
                        PlaylistJSON playlist = update.Playlists?.Where(p => p.Id == update.Schedule.DefaultPlaylist).FirstOrDefault();
                        if (playlist != null)
                        {
                            var medias = update.MediaList.ToDictionary(m => m.FileId, m => m.FileName);
                            List<string> fileNames = playlist.FileIds.Select(id => medias[id]).ToList();
                            // Reports true as soon as any file of the new playlist resolves to an
                            // existing local path.
                            Func<bool> newPlaylistFileExists = () => { foreach (var p in fileNames) { if (File.Exists(p.GetPathFromFileName())) { return true; } } return false; };

                            if (playlist.Properties == PlaylistJSON.EMPTY || !mainWindow.playerView.IsMediaPlayerPlaying() || newPlaylistFileExists())
                            {
                                Settings.Default.PrefFilter = false;
                                Settings.Default.PrefFilterClimateCheck = false;
                                Settings.Default.PrefFilterTypeCheck = false;
                                Settings.Default.DefaultPlaylistId = update.Schedule.DefaultPlaylist;
                            }
                            else 
                            {
                                Log.Debug("playlist change blocked!");
                            }
                        }
                    }
                }

                // Even with an unchanged schedule, the default playlist's contents may have
                // changed. Both id lists are sorted first so that order alone does not count as a
                // difference.
                if (!scheduleFullUpdate)
                {
                    List<long> currentPlaylist = DbAdapter.GetPlaylistFiles(update.Schedule.DefaultPlaylist).Select(x => x.FileId).ToList();
                    currentPlaylist.Sort();
                    PlaylistJSON jsonPlaylist = update.Playlists?.FirstOrDefault(x => x.Id == update.Schedule.DefaultPlaylist);
                    if (jsonPlaylist != null)
                    {
                        jsonPlaylist.FileIds.Sort();
                        if (!currentPlaylist.SameItemsSameOrder(jsonPlaylist.FileIds))
                        {
                            scheduleFullUpdate = true;
                        }
                    }
                }

                if (update.Schedule.VolumeLayer != null)
                {
                    List<VolumeLayerEntity> volumeLayers = update.Schedule.GetVolumeLayerEntity();
                    if (DbAdapter.DidVolumeLayersChanged(volumeLayers))
                    {
                        Log.Debug("volumeLayers changed");
                        DbAdapter.ReplaceVolumeLayers(volumeLayers);
                        // Dispatcher.Invoke runs UpdateTimers on the window's thread and waits for
                        // it, so timers are rebuilt from the new layers before the pass continues.
                        mainWindow.Dispatcher.Invoke(new Action(() => mainWindow.UpdateTimers()));
                    }
                }
            }

            // ReplacePlaylists' result decides whether the playlists count as changed; it is not
            // called when the server sent no playlists.
            if (update.Playlists != null && DbAdapter.ReplacePlaylists(update.Playlists))
            {
                scheduleFullUpdate = true;
            }

            if (update.SpecialLayers != null)
            {
                DbAdapter.ReplaceSpecialLayerMessages(update.SpecialLayers);
            }

            if (update.DeviceSettings != null)
            {
                Settings.Default.UpdateFrequency = update.DeviceSettings.FrequencyUpdate;
                Settings.Default.PostHistory = update.DeviceSettings.UpdateHistory;
                Settings.Default.DateValidation = update.DeviceSettings.ValidationDate;

                if (update.DeviceSettings.SendLogs)
                {
                    PostLogs(token);
                }

                // When the server reports no start/stop times, an empty list is compared. If days
                // are stored, that difference clears them.
                List<PlayDayJSON> newPlayDays = update.DeviceSettings.HaveStartStop ? update.DeviceSettings.DeviceDaysPlay : new List<PlayDayJSON>();
                if (DbAdapter.DidPlayDaysChanged(newPlayDays))
                {
                    Log.Debug("startStopDays changed");
                    DbAdapter.ReplacePlayDays(newPlayDays);
                    mainWindow.Dispatcher.Invoke(new Action(() => mainWindow.UpdateTimers()));
                }

                // Only the first download window is used. Example: 08:00 to 20:00 at 21:00 is
                // outside, so downloads are skipped. A window of 22:00 to 06:00 wraps midnight and
                // takes the else branch: 12:00 is below 22:00 and above 06:00, so it is skipped,
                // while 23:00 is allowed. Equal start and end fall into the else branch and never
                // block.
                if (update.DeviceSettings.DownloadHours != null && update.DeviceSettings.DownloadHours.Count > 0)
                {
                    PlayDayJSON downloadHours = update.DeviceSettings.DownloadHours.FirstOrDefault();
                    TimeSpan current = DateTime.Now.TimeOfDay;

                    if (downloadHours.StartTime < downloadHours.EndTime)
                    {
                        if (current < downloadHours.StartTime || current > downloadHours.EndTime)
                        {
                            downloadFiles = false;
                        }
                    }
                    else
                    {
                        if (current < downloadHours.StartTime && current > downloadHours.EndTime)
                        {
                            downloadFiles = false;
                        }
                    }
                }
            }

            if (update.ExpirationDate != null)
            {
                // The expiry is stored as encrypted ticks, and CheckValidity compares the clock
                // against it.
                Settings.Default.ValidityDate = cipher.Encrypt(update.ExpirationDate.Ticks.ToString());
            }

            if (!update.IsActive)
            {
                // An inactive device gets zero ticks, which CheckValidity reads as already expired
                // when date validation is on.
                Settings.Default.ValidityDate = cipher.Encrypt(0L.ToString());
                scheduleFullUpdate = true;
            }

            Settings.Default.BlockPlaylistChange = update.BlockOtherPlaylist;

            // Settings are saved before the views reload so they read the new values.
            Settings.Default.Save();

            if (scheduleFullUpdate)
            {
                mainWindow.playerView.ScheduleChanged();
                mainWindow.playlistView.ScheduleChanged();
                mainWindow.filterView.ScheduleChanged();
            }

            if (downloadFiles)
            {
                showedDownloadBalloon = false;

                // Media from the default playlist is downloaded first, then messages. The status
                // text is restored afterwards, and the download counts are reported.
                int downloadedMedias = fileManager.UpdateMediaFiles(SortMediaToDownload(update), mainWindow);
                int downloadedMessages = fileManager.UpdateMediaFiles(update.MessageList, mainWindow);

                mainWindow.playerView.Message = Localization.Update;

                // Gets both lists so that files belonging to either are not treated as leftovers.
                fileManager.CleanFiles(update.MediaList, update.MessageList);

                PostFileStats(downloadedMedias);
                Log.Debug("Downloaded " + (downloadedMedias + downloadedMessages) + "/" + (update.MediaList.Count + update.MessageList.Count));
            }

            // Unsent histories are read after the downloads, and posted only if the server enables
            // history upload.
            List<HistoryEntity> historyListToSend = DbAdapter.GetNotSentHistories();

            Log.Debug("UpdateTask: done");

            if (update.DeviceSettings != null && update.DeviceSettings.UpdateHistory && historyListToSend.Count > 0)
            {
                PostHistory(token, historyListToSend);
            }

            // A failed validity check ends the pass with NOT_ACTIVE, so UpdateDone is not called.
            // CheckValidity can also throw TIME_BACKWARDS itself.
            if (!CheckValidity()) {
                Log.Warn("No longer valid");
                throw new UpdateException(Localization.NotActiveDevice, UpdateExceptionCode.NOT_ACTIVE);
            }

            Settings.Default.Save();
            mainWindow.UpdateDone(update);
        }

        #region Rest calls
        /// <summary>
        /// Each call builds a new client on the host URL. It goes through a proxy only when both
        /// proxy server and port are set, joined as "server:port".
        /// </summary>
        public static RestClient GetRestClient()
        {
            RestClient client = new RestClient(VersionInfo.HostUrl);

            if (!string.IsNullOrEmpty(Settings.Default.ProxyServer) && !string.IsNullOrEmpty(Settings.Default.ProxyPort))
            {
                WebProxy proxy = new WebProxy(Settings.Default.ProxyServer + ":" + Settings.Default.ProxyPort);
                client.Proxy = proxy;
            }

            return client;
        }

        /// <summary>
        /// Requires a username and a decrypted password. Without a stored device id it needs the
        /// PIN to register one, and that first registration also sends system info. An
        /// AUTHORIZATION failure while checking the stored token leads to fetching a new token; any
        /// other code is rethrown.
        /// </summary>
        public static string Authorize()
        {
            string username = Settings.Default.Username;
            string password = cipher.Decrypt(Settings.Default.Password);
            string deviceId = cipher.Decrypt(Settings.Default.DeviceId);
            string pin = Settings.Default.Pin;
            bool firstTime = false;

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                throw new UpdateException(Localization.NoCredentials, UpdateExceptionCode.NO_CREDENTIALS);
            }

            if (string.IsNullOrEmpty(deviceId))
            {
                if (string.IsNullOrEmpty(pin))
                {
                    throw new UpdateException(Localization.NoCredentials, UpdateExceptionCode.NO_CREDENTIALS);
                }
                else
                {
                    deviceId = GetDeviceId(username, password, pin);
                    firstTime = true;
                }
            }

            string token = null;
            try
            {
                token = CheckToken();
            }
            catch (UpdateException ex)
            {
                if (ex.Code != UpdateExceptionCode.AUTHORIZATION)
                {
                    throw ex;
                }

                token = GetToken(username, password, deviceId);
            }

            if (firstTime)
            {
                // Runs after a token has been stored, since PostSystemInfo reads the token from
                // Settings and sends nothing without one.
                PostSystemInfo();
            }

            return token;
        }

        /// <summary>
        /// Registers the device with login, password and PIN. The returned id is saved encrypted at
        /// once, so later passes skip the PIN step.
        /// </summary>
        private static string GetDeviceId(string user, string pass, string pin)
        {
            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("deviceid");

            request.AddParameter("login", user);
            request.AddParameter("password", pass);
            request.AddParameter("pin", pin);

            IRestResponse<OperationResult<DeviceResponse>> response = client.Execute<OperationResult<DeviceResponse>>(request);
            // Throws before the response data is read, so a failed call never reaches the lookup
            // of Data.Data.
            CheckResponseErrors(response.Data);

            string newDeviceId = response.Data.Data.Message;
            Settings.Default.DeviceId = cipher.Encrypt(newDeviceId);
            Settings.Default.Save();

            return newDeviceId;
        }

        /// <summary>
        /// Requests a token for this device with the login and saves it. CheckResponseErrors throws
        /// on any failed reply first.
        /// </summary>
        private static string GetToken(string login, string pass, string deviceId)
        {
            Log.Debug("Getting new token...");

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("token\\" + deviceId);

            request.AddParameter("login", login);
            request.AddParameter("password", pass);

            OperationResult<DeviceResponse> response = client.Execute<OperationResult<DeviceResponse>>(request).Data;
            CheckResponseErrors(response);

            string newToken = response.Data.Message;
            Settings.Default.Token = newToken;
            Settings.Default.Save();
            Log.Debug("Token received");

            return newToken;
        }

        /// <summary>
        /// Validates the stored token. The server may return a replacement in Message; if it
        /// returns none, the stored token is kept and saved again.
        /// </summary>
        private static string CheckToken()
        {
            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("token");

            string checkingToken = Settings.Default.Token;
            request.AddParameter("token", checkingToken);
            Log.Debug("Checking token...");
            OperationResult<DeviceResponse> response = client.Execute<OperationResult<DeviceResponse>>(request).Data;
            CheckResponseErrors(response);

            string returnedToken = response.Data.Message;
            if (returnedToken != null)
            {
                checkingToken = returnedToken;
            }

            Settings.Default.Token = checkingToken;
            Settings.Default.Save();
            Log.Debug("Token checked");
            return checkingToken;
        }

        /// <summary>
        /// Asks for changes since the stored hash code. When the local media table is empty, 1 is
        /// sent instead, so the stored hash is not reported while nothing is held locally.
        /// </summary>
        private static Update GetUpdate(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new UpdateException(Localization.NoCredentials, UpdateExceptionCode.NO_CREDENTIALS);
            }

            long serverHashCode = Settings.Default.HashCode;

            if (DbAdapter.GetMediaCount() == 0)
            {
                serverHashCode = 1;
            }

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("update");

            request.AddParameter("hashCode", serverHashCode);
            request.AddParameter("token", token);
            request.AddParameter("version", "Windows " + VersionInfo.VersionWithRevision);
            request.AddParameter("updateType", UPDATE_TYPE);

            // Favourites are requested only while the flag set elsewhere asks for them; DoWork
            // clears it once they arrive.
            if (Settings.Default.GetFavoriteMedia)
            {
                request.AddParameter("getFavorites", true);
            }

            Log.Debug("hashCode: " + serverHashCode + ", version: " + VersionInfo.VersionWithRevision);
            OperationResult<Update> response = client.Execute<OperationResult<Update>>(request).Data;
            CheckResponseErrors(response);

            return response.Data;
        }

        /// <summary>
        /// Histories are marked sent only after a 200 reply without an error flag. Otherwise they
        /// stay unsent and are picked up again by the next DoWork. Without a token nothing is sent.
        /// </summary>
        private static void PostHistory(string token, List<HistoryEntity> list)
        {
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest(string.Format("History?token={0}", token), Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddBody(list.GetJSON());

            IRestResponse<OperationResult<DeviceResponse>> response = client.Execute<OperationResult<DeviceResponse>>(request);

            if (response.StatusCode == HttpStatusCode.OK && !response.Data.IsError)
            {
                DbAdapter.SetSentHistory(list);
            }
        }

        /// <summary>
        /// Sends one like or unlike, keyed by the file name without extension. A non-200 reply or
        /// any exception, including a failed Authorize, queues it locally so PostQueuedLikes can
        /// retry.
        /// </summary>
        public static void PostLike(string fileNameWithExtension, bool like)
        {
            string file = Path.GetFileNameWithoutExtension(fileNameWithExtension);

            try
            {
                string token = Authorize();

                RestClient client = GetRestClient();
                RestRequest request = new RestRequest("FavoriteMedia");

                request.AddParameter("fileName", file);
                request.AddParameter("like", like);
                request.AddParameter("token", token);

                IRestResponse<OperationResult<DeviceResponse>> response = client.Execute<OperationResult<DeviceResponse>>(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    DbAdapter.InsertLike(file, like);
                }
            }
            catch
            {
                DbAdapter.InsertLike(file, like);
            }
        }

        /// <summary>
        /// Sends all queued likes in one JSON body; a Type of 1 means like. On a 200 reply the
        /// highest Id among the sent entries goes to RemoveLikes; any other status leaves the queue
        /// for the next pass.
        /// </summary>
        public static void PostQueuedLikes(string token)
        {
            List<LikeQueueEntity> likes = DbAdapter.GetLikes();
            if (likes.Count > 0)
            {
                List<MediaFavorite> favMedia = likes.Select(x => new MediaFavorite(x.FileName, x.Type == 1)).ToList();

                RestClient client = GetRestClient();
                RestRequest request = new RestRequest(string.Format("FavoriteMedia?token={0}", token), Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(favMedia);

                IRestResponse<OperationResult<DeviceResponse>> response = client.Execute<OperationResult<DeviceResponse>>(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    DbAdapter.RemoveLikes(likes.Max(x => x.Id));
                }
            }
        }

        /// <summary>
        /// Body item for the FavoriteMedia post; the lower-case property names are the names
        /// serialized into the JSON.
        /// </summary>
        public class MediaFavorite
        {
            public string fileName { get; set; }
            public bool like { get; set; }

            public MediaFavorite(string fileName, bool like)
            {
                this.fileName = fileName;
                this.like = like;
            }
        }

        /// <summary>
        /// Sends the given id as playlistId with the stored token, without authorizing first; the
        /// reply is ignored.
        /// </summary>
        public static void PostDeviceId(int newId)
        {
            string token = Settings.Default.Token;

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("Playlist");

            request.AddParameter("playlistId", newId);
            request.AddParameter("token", token);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Reports acceptance or rejection of a special layer with the stored token; the reply is
        /// ignored.
        /// </summary>
        public static void PostSpecialLayer(long id, bool accept)
        {
            string token = Settings.Default.Token;

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("SpecialLayer\\" + id);

            request.AddParameter("accept", accept);
            request.AddParameter("token", token);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Reports the tutorial message id with the stored token; the reply is ignored.
        /// </summary>
        public static void PostTutorialMessage(long id)
        {
            string token = Settings.Default.Token;

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("TutorialMessage\\" + id);

            request.AddParameter("token", token);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Reports how many media files the last download pass fetched; DoWork passes only the
        /// media count, not the message count.
        /// </summary>
        public static void PostFileStats(int filesDownloaded)
        {
            string token = Settings.Default.Token;

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("FileStats");

            request.AddParameter("token", token);
            request.AddParameter("filesDownloaded", filesDownloaded);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Unlike the similar calls, this one authorizes first, so the token is fresh. The reply is
        /// ignored.
        /// </summary>
        public static void PostDevicePlaylist(long playlistId)
        {
            string token = Authorize();

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("Playlist");

            request.AddParameter("playlistId", playlistId);
            request.AddParameter("token", token);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Authorizes only when no token is passed. It uploads the whole file of the first rolling
        /// file appender under a random GUID name.
        /// </summary>
        public static void PostLogs(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                token = Authorize();
            }

            RollingFileAppender appender = Log.Logger.Repository.GetAppenders().OfType<RollingFileAppender>().FirstOrDefault();
            byte[] logFile = File.ReadAllBytes(appender.File);
            Guid id = Guid.NewGuid();

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("Log?token=" + token, Method.POST);
            request.AddFile("file", logFile, id.ToString(), "application/octet-stream");

            client.Execute<OperationResult<DeviceResponse>>(request);
        }

        /// <summary>
        /// Sends the system description with the stored token and skips the call when no token is
        /// stored.
        /// </summary>
        public static void PostSystemInfo()
        {
            string token = Settings.Default.Token;
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            RestClient client = GetRestClient();
            RestRequest request = new RestRequest("SystemInfo?token=" + token, Method.POST);
            request.RequestFormat = DataFormat.Json;

            var info = new SystemInfo();
            info.Token = token;
            info.Info = App.GetSystemInfo();

            request.AddBody(info);

            client.Execute<OperationResult<DeviceResponse>>(request);
        }
        #endregion

        #region Utils
        /// <summary>
        /// Puts files of the default playlist first and keeps the relative order within both
        /// groups. Example: media [1, 2, 3] with the playlist holding {3} gives [3, 1, 2]. Without
        /// a schedule or a matching playlist the list is returned as is.
        /// </summary>
        private static List<MediaEntity> SortMediaToDownload(Update update)
        {
            PlaylistJSON playlist = update.Playlists?.Where(x => x.Id == update.Schedule?.DefaultPlaylist).FirstOrDefault();
            if (playlist != null)
            {
                HashSet<long> defaultPlaylistSet = new HashSet<long>(playlist.FileIds);
                List<MediaEntity> sortedMedia = update.MediaList.Where(x => defaultPlaylistSet.Contains(x.FileId)).ToList();
                sortedMedia.AddRange(update.MediaList.Where(x => !defaultPlaylistSet.Contains(x.FileId)));
                return sortedMedia;
            }

            return update.MediaList;
        }

        /// <summary>
        /// Always valid when date validation is off. Otherwise an empty decrypted value becomes
        /// zero ticks. A clock earlier than the last update stamp throws TIME_BACKWARDS, and
        /// validity holds only while now is before the expiry.
        /// </summary>
        public static bool CheckValidity()
        {
            if (Settings.Default.DateValidation)
            {
                string validityTicks = cipher.Decrypt(Settings.Default.ValidityDate);
                DateTime validity = new DateTime(validityTicks != "" ? long.Parse(validityTicks) : 0);
                string lastDateTicks = cipher.Decrypt(Settings.Default.LastDate);
                DateTime lastDate = new DateTime(lastDateTicks != "" ? long.Parse(lastDateTicks) : 0);
                DateTime now = DateTime.Now;

                if (now < lastDate)
                {
                    throw new UpdateException(Localization.DateChangedMessage, UpdateExceptionCode.TIME_BACKWARDS);
                }

                return now < validity;
            }
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order: a null body means no connection, and an inactive device
        /// clears ValidityDate and throws NOT_ACTIVE. Only then do an error flag or missing data
        /// become AUTHORIZATION, the code Authorize catches to fetch a new token.
        /// </summary>
        private static void CheckResponseErrors<T>(OperationResult<T> body) where T : DeviceResponse
        {
            if (body == null)
            {
                throw new UpdateException(Localization.NoConnection, UpdateExceptionCode.CONNECTION);
            }
            else if (body.Data != null && !body.Data.IsActive)
            {
                Settings.Default.ValidityDate = "";
                throw new UpdateException(Localization.NotActiveDevice, UpdateExceptionCode.NOT_ACTIVE);
            }
            else if (body.IsError || body.Data == null)
            {
                Log.Warn("Update error: " + body.Message);
                throw new UpdateException(Localization.AuthorizationError, UpdateExceptionCode.AUTHORIZATION);
            }
        }

        /// <summary>
        /// Receives notice of a file download, since FileManager gets this instance at
        /// construction. It shows the tray balloon once until DoWork resets the flag for the next
        /// download pass.
        /// </summary>
        public void FileDownloading()
        {
            if (!showedDownloadBalloon)
            {
                showedDownloadBalloon = true;
                mainWindow.mediaSyncNotifyIcon.ShowBalloonTip(Localization.DownloadingFiles, Localization.Update, BalloonIcon.Info);
            }
        }
        #endregion
    }
}
