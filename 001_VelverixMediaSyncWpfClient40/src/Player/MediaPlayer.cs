using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using Velverix.MediaSync.WpfClient40.Code;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Player
{
    /// <summary>
    /// Plays one media file with fades. The stored file is encrypted, so it is decrypted into a
    /// temporary .mp3 in %AppData%\AprMedia (App.ClearTempFiles removes leftovers). The volume is
    /// the VolumeManager's volume times the fade factor.
    /// </summary>
    class MediaPlayer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string TempFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\AprMedia\\";
        private static readonly SimpleCipher cipher = new SimpleCipher();

        /// <summary>
        /// A fade runs fadeTicks steps of fadeInterval ms, two seconds in all.
        /// </summary>
        public static int fadeTicks = 20;
        public static int fadeInterval = 100;

        private readonly System.Windows.Media.MediaPlayer player = new System.Windows.Media.MediaPlayer();
        private readonly DispatcherTimer fadeTimer = new DispatcherTimer();
        private string tempFile;
        // Fade position from 0 (silent) to fadeTicks (full); fadeStep is +1 while fading in, -1 out.
        private int fadeLevel;
        private int fadeStep;
        private bool reachingEnd;

        public MediaEntity Media { get; private set; }

        /// <summary>
        /// The message to play once this track has faded out.
        /// </summary>
        public MediaEntity AwaitingAnnouncement { get; set; }

        public event MediaPlayerEventHandler FadedIn;
        public event MediaPlayerEventHandler FadedOut;
        /// <summary>
        /// Raised once by Clock when only the fade and FadingMediaPlayer's margin are left.
        /// </summary>
        public event MediaPlayerEventHandler ReachingEnd;
        public event MediaPlayerEventHandler Completed;
        /// <summary>
        /// Passes WPF's ExceptionEventArgs.
        /// </summary>
        public event MediaPlayerEventHandler Error;

        public MediaPlayer()
        {
            player.MediaEnded += (s, e) => Completed?.Invoke(this, e);
            player.MediaFailed += (s, e) => Error?.Invoke(this, e);
            fadeTimer.Interval = TimeSpan.FromMilliseconds(fadeInterval);
            fadeTimer.Tick += fadeTimer_Tick;
        }

        /// <summary>
        /// Decrypts the media's file and opens it, silent until Play or FadeIn. Throws
        /// FileNotFoundException for a missing file and CryptographicException for a foreign one.
        /// </summary>
        public void Open(MediaEntity media)
        {
            string path = media.FileName.GetPathFromFileName();
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Media file not downloaded.", path);
            }
            byte[] data = cipher.Decrypt(File.ReadAllBytes(path));

            Directory.CreateDirectory(TempFolder);
            tempFile = TempFolder + Guid.NewGuid().ToString("N") + ".mp3";
            File.WriteAllBytes(tempFile, data);

            Media = media;
            AwaitingAnnouncement = null;
            reachingEnd = false;
            fadeLevel = 0;
            UpdateVolume();
            VolumeManager.Instance.Changed += VolumeManager_Changed;
            player.Open(new Uri(tempFile));
        }

        /// <summary>
        /// Stops playing, drops all handlers and deletes the temporary file, so the player can be
        /// opened again.
        /// </summary>
        public void Close()
        {
            FadedIn = null;
            FadedOut = null;
            ReachingEnd = null;
            Completed = null;
            Error = null;
            VolumeManager.Instance.Changed -= VolumeManager_Changed;
            fadeTimer.Stop();
            player.Stop();
            player.Close();
            try
            {
                File.Delete(tempFile);
            }
            catch (IOException e)
            {
                Log.Warn("Cannot delete " + tempFile + ": " + e.Message);
            }
        }

        public void Play(bool fadeIn)
        {
            if (fadeIn)
            {
                FadeIn();
            }
            else
            {
                fadeTimer.Stop();
                fadeLevel = fadeTicks;
                UpdateVolume();
                player.Play();
            }
        }

        public void Pause()
        {
            fadeTimer.Stop();
            player.Pause();
        }

        public void FadeIn()
        {
            fadeStep = 1;
            player.Play();
            fadeTimer.Start();
        }

        public void FadeOut()
        {
            fadeStep = -1;
            fadeTimer.Start();
        }

        private void fadeTimer_Tick(object sender, EventArgs e)
        {
            fadeLevel = Math.Max(0, Math.Min(fadeTicks, fadeLevel + fadeStep));
            UpdateVolume();
            if (fadeStep > 0 && fadeLevel == fadeTicks)
            {
                fadeTimer.Stop();
                FadedIn?.Invoke(this, EventArgs.Empty);
            }
            else if (fadeStep < 0 && fadeLevel == 0)
            {
                fadeTimer.Stop();
                FadedOut?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called every PlaylistManager.clockDelay ms while this track plays.
        /// </summary>
        public void Clock()
        {
            if (!reachingEnd && player.NaturalDuration.HasTimeSpan
                && (player.NaturalDuration.TimeSpan - player.Position).TotalMilliseconds
                    <= PlaylistManager.clockDelay * 4 + fadeTicks * fadeInterval)
            {
                reachingEnd = true;
                ReachingEnd?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whole seconds; -1 while the length is not known yet.
        /// </summary>
        public int GetDuration()
        {
            return player.NaturalDuration.HasTimeSpan ? (int)player.NaturalDuration.TimeSpan.TotalSeconds : -1;
        }

        public int GetCurrentPosition()
        {
            return (int)player.Position.TotalSeconds;
        }

        public void SeekTo(int seconds)
        {
            player.Position = TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// The manager may raise Changed on a timer thread, so the update goes to the player's
        /// dispatcher.
        /// </summary>
        private void VolumeManager_Changed(object sender, VolumeEventArgs e)
        {
            player.Dispatcher.BeginInvoke(new Action(UpdateVolume));
        }

        private void UpdateVolume()
        {
            player.Volume = VolumeManager.Instance.Volume * fadeLevel / fadeTicks;
        }
    }
}
