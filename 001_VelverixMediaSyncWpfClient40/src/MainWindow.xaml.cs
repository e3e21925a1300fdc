using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using WpfClient40.DB.Entities;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Code.Timers;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Models;
using Velverix.MediaSync.WpfClient40.Properties;
using Localization = Velverix.MediaSync.WpfClient40.Properties.Localization;
using Velverix.MediaSync.WpfClient40.Version;
using log4net;
using System.ComponentModel;

namespace Velverix.MediaSync.WpfClient40
{
    public partial class MainWindow : MetroWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Timer updateTimer;
        public NetWorker NetWorker { get; private set; }
        private ProgressDialogController dialogController;
        private MediaSyncTimer mediaSyncTimer;

        /// <summary>
        /// inicializace aplikace - pokud jsou nastavení k upgradu, upgradují se - poté se vytvoří síťový worker
        /// zaregistrují se události a inicializují komponenty
        /// </summary>
        public MainWindow()
        {
            // The flag is true in freshly installed settings, so the user values of the previous
            // version are copied once, then the flag is saved as false so later starts skip the
            // upgrade.
            if (Settings.Default.SettingsUpgradeRequired)
            {
                Settings.Default.Upgrade();
                Settings.Default.SettingsUpgradeRequired = false;
                Settings.Default.Save();
            }
            // The NetWorker and its completion handler exist before InitializeComponent, so they
            // are ready by the time the window content renders and the first update starts.
            NetWorker = new NetWorker(this);
            NetWorker.TestUpdateCompleted += new NetWorkerEventHandler(NetWorker_TestUpdateCompleted);
            InitializeComponent();
        }

        /// <summary>
        /// při každém tiku timeru spustí update
        /// </summary>
        private void updateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            NetWorker.DoUpdate();
        }

        /// <summary>
        /// zkontroluje adresář pro média
        /// inicializuje timer pro update
        /// spustí okamžitý update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_ContentRendered(object sender, EventArgs e)
        {
            // The play timer is created before the media path check, whose folder dialog can block
            // this handler for as long as no writable folder is chosen.
            mediaSyncTimer = new MediaSyncTimer(this);
            CheckMediaPath();
            // UpdateFrequency is in minutes and is converted to milliseconds, e.g. 5 gives 5 * 60
            // * 1000 = 300000 ms.
            updateTimer = new System.Timers.Timer(Settings.Default.UpdateFrequency * 60 * 1000);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so later updates run off
            // the UI thread; UpdateDone therefore goes through the Dispatcher.
            updateTimer.Elapsed += new ElapsedEventHandler(updateTimer_Elapsed);
            updateTimer.Enabled = true;
            // Runs the first update right away, on the UI thread, instead of waiting one full
            // interval.
            updateTimer_Elapsed(null, null);

            if (Settings.Default.AutoplayOnStart)
            {
                playerView.StartMediaService();
            }
        }

        /// <summary>
        /// otevře config flyout
        /// </summary>
        private void settingsBarButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleFlyout(settingsFlyout);
        }

        /// <summary>
        /// otevře about flyout a zresetuje godmode kliky
        /// </summary>
        private void aboutBarButton_Click(object sender, RoutedEventArgs e)
        {
            // Opening About restarts the GodMode click count.
            GodMode.Instance.ResetClicks();
            ToggleFlyout(aboutFlyout);
        }

        /// <summary>
        /// test pro zablokování uživatelských vstupů
        /// pokud není zablokováno otevře se flyout pro playlisty
        /// </summary>
        private void playlistBarButton_Click(object sender, RoutedEventArgs e)
        {
            // The playlist flyout opens only when playlist changes are allowed and nothing is
            // playing.
            if (!Settings.Default.BlockPlaylistChange && !playerView.IsMediaPlayerPlaying())
            {
                ToggleFlyout(playlistFlyout);
            }
        }

        /// <summary>
        /// test pro filtry a uzamčení uživatelských vstupů
        /// pokud není zablokováno otevře se flyout pro filtry
        /// </summary>
        private void filterBarButton_Click(object sender, RoutedEventArgs e)
        {
            // If the default playlist is not found, filtering is treated as not blocked.
            Boolean isPlaylistBlocked = false;
            PlaylistEntity playlist = DbAdapter.GetPlaylist(Settings.Default.DefaultPlaylistId);

            if (playlist != null)
            {
                // Any non-zero FiltrationBlocked value blocks the filter flyout.
                isPlaylistBlocked = playlist.FiltrationBlocked != 0;
            }

            if (!Settings.Default.BlockPlaylistChange && !isPlaylistBlocked && !playerView.IsMediaPlayerPlaying())
            {
                ToggleFlyout(filterFlyout);
            }
        }

        /// <summary>
        /// pokud je flyout otevřený, zavře ho
        /// pokud je nějaký jiný tak ho zavře a otevře nový
        /// pokud je zavřený tak ho otevře
        /// </summary>
        /// <param name="flyout"></param>
        private void ToggleFlyout(Flyout flyout)
        {
            // The state is read before CloseAllFlyouts resets it, so a click on the open flyout's
            // button just closes it.
            var isOpen = flyout.IsOpen;
            CloseAllFlyouts();

            if (!isOpen)
            {
                flyout.IsOpen = true;
            }
        }

        /// <summary>
        /// zavře všechny flyouty
        /// </summary>
        private void CloseAllFlyouts()
        {
            playlistFlyout.IsOpen = false;
            filterFlyout.IsOpen = false;
            settingsFlyout.IsOpen = false;
            aboutFlyout.IsOpen = false;
        }

        /// <summary>
        /// kontroluje cestu k adresáři pro média - pokud je prázdná nastaví adresář spuštěné aplikace
        /// pokud neexistuje nebo není zapisovatelná nabídne výběr složky
        /// dokud není vybrána zapisovatelná složka, dialog se vyvolá znovu
        /// </summary>
        private void CheckMediaPath()
        {
            if (string.IsNullOrEmpty(Settings.Default.MediaPath))
            {
                // An empty path falls back to the folder of the entry assembly.
                Settings.Default.MediaPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                Settings.Default.Save();
            }

            // The loop ends only once the folder passes the write test; cancelling the dialog
            // keeps the same path, so the dialog opens again.
            while (!CheckDirectoryForWriteAccess(Settings.Default.MediaPath))
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.SelectedPath = Settings.Default.MediaPath;
                dialog.Description = Localization.PickDirectory;
                dialog.ShowDialog();

                Settings.Default.MediaPath = dialog.SelectedPath;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// test zápisu do adresáře - zkusí vytvořit a smazat testovací soubor; při úspěchu vrátí true, jinak false
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool CheckDirectoryForWriteAccess(string path)
        {
            // The probe is a file named "tmp" inside the folder, written and then deleted.
            string testFile = path + "\\tmp";
            var permissionSet = new PermissionSet(PermissionState.None);
            var writePermission = new FileIOPermission(FileIOPermissionAccess.Write, testFile);
            permissionSet.AddPermission(writePermission);

            // Under full trust the current domain grants every permission, so the real test is the
            // file write below.
            if (permissionSet.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
            {
                try
                {
                    using (var fs = new FileStream(testFile, FileMode.Create))
                    {
                        using (var sw = new StreamWriter(fs))
                        {
                            sw.WriteLine("test");
                        }
                    }
                    File.Delete(testFile);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// příchod JSON zprávy při updatu
        /// spustí se na Dispetcheru UI threadu
        /// </summary>
        /// <param name="update"></param>
        public void UpdateDone(Update update)
        {
            // The async lambda returns to Invoke at its first await, so Invoke does not wait for
            // the user to answer the dialogs.
            Dispatcher.Invoke(new Action(async () =>
            {
                var settings = new MetroDialogSettings();
                settings.AffirmativeButtonText = Localization.Yes;
                settings.NegativeButtonText = Localization.No;
                settings.FirstAuxiliaryButtonText = Localization.Cancel;

                // Special layers are asked about one at a time; the auxiliary Cancel button posts
                // nothing for that layer.
                List<SpecialLayerEntity> specialLayers = DbAdapter.GetSpecialLayerMessages();
                foreach (var item in specialLayers)
                {
                    var title = Localization.SpecialLayer;
                    var message = string.Format(Localization.SpecialLayerMessage, item.Name);
                    var result = await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, settings);

                    switch (result)
                    {
                        case MessageDialogResult.Affirmative:
                            UpdateManager.PostSpecialLayer(item.Id, true);
                            break;
                        case MessageDialogResult.Negative:
                            UpdateManager.PostSpecialLayer(item.Id, false);
                            break;
                    }
                }

                // Fresh settings so the tutorial dialogs use only the OK label.
                settings = new MetroDialogSettings();
                settings.AffirmativeButtonText = Localization.OK;                
                // Only an acknowledged tutorial message is reported back by its id.
                foreach (var msg in update.TutorialMessages)
                {
                    var result = await DialogManager.ShowMessageAsync(this, msg.Title, msg.Message, MessageDialogStyle.Affirmative, settings);
                    if (result == MessageDialogResult.Affirmative)
                    {
                        UpdateManager.PostTutorialMessage(msg.Id);
                    }
                }

                // Applies a changed UpdateFrequency to the running timer, e.g. after the update
                // has saved a new value.
                if (updateTimer.Interval != Settings.Default.UpdateFrequency * 60 * 1000)
                {
                    updateTimer.Interval = Settings.Default.UpdateFrequency * 60 * 1000;
                }

                // A non-empty NewVersionName means a newer installer can be downloaded.
                if (!string.IsNullOrEmpty(Settings.Default.NewVersionName))
                {
                    var title = Localization.AppUpdate;
                    var message = string.Format(Localization.AppUpdateMessage, Settings.Default.NewVersionName);
                    settings.AffirmativeButtonText = Localization.Yes;
                    settings.NegativeButtonText = Localization.No;
                    settings.FirstAuxiliaryButtonText = Localization.Cancel;
                    var result = await DialogManager.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, settings);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        var sfd = new SaveFileDialog();
                        sfd.Filter = "Application|*.msi";
                        sfd.InitialDirectory = Settings.Default.MediaPath;
                        sfd.FileName = "setup.msi";
                        sfd.Title = Localization.AppUpdateDirectory;

                        var response = sfd.ShowDialog();
                        // ShowDialog returns a nullable bool; only an explicit true starts the
                        // download.
                        if (response.HasValue && response.Value)
                        {
                            string filename = sfd.FileName;

                            DownloadUpdate(filename);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// test připojení k mediacentru
        /// </summary>
        public async void TestUpdate()
        {
            // A non-null controller means a connection test is already showing its progress
            // dialog, so a second test is ignored until the completion handler clears it.
            if (dialogController != null)
            {
                return;
            }

            string deviceId = Settings.Default.DeviceId;
            string username = Settings.Default.Username;
            string password = Settings.Default.Password;
            string pin = Settings.Default.Pin;

            // A stored device id is enough; without it, username, password and PIN must all be
            // filled.
            if (string.IsNullOrEmpty(deviceId) && (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(pin)))
            {
                await DialogManager.ShowMessageAsync(this, Localization.Information, Localization.NoCredentials);
                return;
            }

            // The controller is kept so that NetWorker_TestUpdateCompleted can close this dialog.
            dialogController = await DialogManager.ShowProgressAsync(this, Localization.PleaseWait, Localization.CheckingConnection);
            NetWorker.TestConnection();
        }

        /// <summary>
        /// stáhne instalační soubor nové verze aplikace a zobrazí ho v průzkumníku
        /// </summary>
        /// <param name="path">umístění souboru</param>
        public async void DownloadUpdate(string path)
        {
            using (WebClient webClient = new WebClient())
            {
                string token = Settings.Default.Token;
                string url = VersionInfo.HostUrl + "/Apk?token=" + token + "&&updateType=" + UpdateManager.UPDATE_TYPE;

                playerView.Message = Localization.AppUpdateDownloading;
                try
                {
                    // Once the download finishes, Explorer opens with the saved installer
                    // selected.
                    await webClient.DownloadFileTaskAsync(url, path);
                    System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", path));
                }
                catch (WebException e)
                {
                    Log.Warn("Update download error: " + e.Message);
                    mediaSyncNotifyIcon.ShowBalloonTip(Localization.AppUpdateDownloading, Localization.AppUpdateDownloadError, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Warning);
                    File.Delete(path);
                }
                finally
                {
                    // Clears the download notice whether the download succeeded or failed.
                    playerView.Message = string.Empty;
                }
            }
        }

        /// <summary>
        /// výsledek testu připojení k mediacentru - zavře progress dialog a informuje uživatele pomocí modálního dialogu
        /// </summary>
        private void NetWorker_TestUpdateCompleted(object sender, NetWorkerEventArgs e)
        {
            // Completion events with no open progress dialog are ignored, so the result is shown
            // only for a test the user started.
            if (dialogController != null)
            {
                Dispatcher.Invoke(new Action(async () =>
                {
                    await dialogController.CloseAsync();
                    // Clearing the controller lets TestUpdate start another test.
                    dialogController = null;

                    // A result equal to Localization.Update means the test succeeded; any other
                    // text is shown to the user as it is.
                    var message = e.Message == Localization.Update ? Localization.UpdateSuccessful : e.Message;
                    await DialogManager.ShowMessageAsync(this, Localization.Information, message);
                }));
            }
        }

        /// <summary>
        /// přehrávaní bylo nastartováno - zavřou se flyouty
        /// </summary>
        public void StartedPlaying()
        {
            // Only the playlist and filter flyouts close; settings and about stay as they are.
            playlistFlyout.IsOpen = false;
            filterFlyout.IsOpen = false;
        }

        /// <summary>
        /// přenačte timer pro přehrávaní
        /// </summary>
        public void UpdateTimers()
        {
            mediaSyncTimer.UpdateTimer();
        }

        /// <summary>
        /// uzavření aplikace
        /// </summary>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops the player service when the window closes.
            playerView.ClearService();
        }
    }
}
