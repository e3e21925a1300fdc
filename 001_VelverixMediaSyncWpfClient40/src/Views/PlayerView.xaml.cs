using log4net;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Player;
using Velverix.MediaSync.WpfClient40.Properties;
using Localization = Velverix.MediaSync.WpfClient40.Properties.Localization;

namespace Velverix.MediaSync.WpfClient40.Views
{
    public partial class PlayerView : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private MediaPlayerService mediaPlayerService;
        private DispatcherTimer progressTimer;
        private bool isProgressDragging;
        private bool isVolumeDragging;

        /// <summary>
        /// Shown for any missing metadata and while nothing is playing.
        /// </summary>
        private static readonly string EMPTY_PLACEHOLDER = "...";
        private static readonly string EMPTY_TIME_PLACEHOLDER = "    :    ";

        public PlayerView()
        {
            InitializeComponent();
            
            this.progressTimer = new DispatcherTimer();
            // Polls playback progress every 100 ms. The timer runs only while a service exists.
            this.progressTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            this.progressTimer.Tick += progressTimer_Tick;
            this.progressTimer.IsEnabled = false;

            // The volume bar runs from 0 to 10 against a manager volume of 0 to 1. For example,
            // 0.7 shows as 7.
            this.volumeBar.Value = VolumeManager.Instance.Volume * 10;

            VolumeManager.Instance.Changed += Instance_Changed;

            this.ClearMediaPlayer();
        }

        private void progressTimer_Tick(object sender, System.EventArgs e)
        {
            MediaPlayerService.MediaProgress progress = this.mediaPlayerService.GetProgress();
            this.HandleProgress(progress);
        }

        /// <summary>
        /// Refreshes the seek bar, times, buttons and track info from one progress snapshot. A null
        /// snapshot leaves the UI unchanged.
        /// </summary>
        private void HandleProgress(MediaPlayerService.MediaProgress progress)
        {
            if (progress != null)
            {
                this.buttonDislike.IsEnabled = true;
                this.buttonLike.IsEnabled = true;
                this.buttonMute.IsEnabled = true;
                this.buttonNext.IsEnabled = true;

                // A MaxPosition of -1 means the length is unknown, so the seek bar and times are
                // left as they are.
                if (progress.MaxPosition != -1)
                {
                    // Detached so that moving the bar from code is not taken as a user seek.
                    this.seekBar.ValueChanged -= seekBar_ValueChanged;

                    this.seekBar.Maximum = progress.MaxPosition;
                    if (!isProgressDragging)
                        this.seekBar.Value = progress.Position;

                    this.seekBar.ValueChanged += seekBar_ValueChanged;

                    // Positions are in seconds. For example, 75 shows as 01:15. The mm format
                    // wraps after an hour.
                    TimeSpan currentTime = new TimeSpan(0, 0, progress.Position);
                    TimeSpan maxTime = new TimeSpan(0, 0, progress.MaxPosition);
                    this.seekBarCurrentTime.Text = currentTime.ToString(@"mm\:ss");
                    this.seekBarTotalTime.Text = maxTime.ToString(@"mm\:ss");
                }

                if (progress.IsMuted)
                {
                    Image img = (Image)buttonMute.Content;
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/ic_unmute.png"));
                }
                else
                {
                    Image img = (Image)buttonMute.Content;
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/ic_mute.png"));
                }

                // The like button is only offered for tracks that are not favourites yet.
                if (progress.Media.IsFavourite == 1)
                {
                    this.buttonLike.IsEnabled = false;
                    this.favouriteLabel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.buttonLike.IsEnabled = true;
                    this.favouriteLabel.Visibility = System.Windows.Visibility.Hidden;
                }

                // Messages have no metadata and cannot be rated. The playlist name is left
                // unchanged here.
                if (progress.Media.IsMessage == 1)
                {
                    this.climateText.Text = EMPTY_PLACEHOLDER;
                    this.artistText.Text = EMPTY_PLACEHOLDER;
                    this.titleText.Text = EMPTY_PLACEHOLDER;
                    this.buttonLike.IsEnabled = false;
                    this.buttonDislike.IsEnabled = false;
                }
                else
                {
                    this.climateText.Text = String.IsNullOrEmpty(progress.Media.Genre) ? EMPTY_PLACEHOLDER : progress.Media.Genre;
                    this.artistText.Text = String.IsNullOrEmpty(progress.Media.Artist) ? EMPTY_PLACEHOLDER : progress.Media.Artist;
                    this.titleText.Text = String.IsNullOrEmpty(progress.Media.Title) ? EMPTY_PLACEHOLDER : progress.Media.Title;
                    this.playlistText.Text = String.IsNullOrEmpty(progress.PlaylistName) ? EMPTY_PLACEHOLDER : progress.PlaylistName;
                    this.buttonDislike.IsEnabled = true;
                }

                // This setting overrides the like and dislike state set above.
                if (Settings.Default.BlockPlaylistChange)
                {
                    this.buttonDislike.IsEnabled = false;
                    this.buttonLike.IsEnabled = false;
                }
            }
        }

        #region Controls

        public string Message
        {
            set
            {
                // May be set from any thread, so the write goes through the dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.statusBarTextBlock.Text = value; 
                }));
            }
        }

        /// <summary>
        /// Creates and starts the player only if none exists. The UI shows the playing state before
        /// StartService runs, and a failed start is rolled back by ClearMediaPlayer.
        /// </summary>
        public void StartMediaService()
        {
            if (this.mediaPlayerService == null)
            {
                this.mediaPlayerService = new MediaPlayerService(mediaPlayerService_StopError);
                this.progressTimer.IsEnabled = true;

                Image img = (Image)buttonPlay.Content;
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/ic_pause_button.png"));
                this.seekBar.IsEnabled = true;

                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

                try
                {
                    this.mediaPlayerService.StartService();
                    mainWindow.StartedPlaying();
                }
                catch (Exception e)
                {
                    // A message is only shown when the window can be activated.
                    if (mainWindow.Activate())
                        mainWindow.ShowMessageAsync(Localization.PlayingFailed, e.Message);

                    this.ClearMediaPlayer();
                }
            }
            else
            {
                Log.Warn("MediaService already running!");
            }
        }

        public void StopMediaService()
        {
            this.ClearMediaPlayer();
        }

        /// <summary>
        /// The play button toggles: it starts the service when none exists and tears it down
        /// otherwise.
        /// </summary>
        private void buttonPlay_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug("Pressed play button");
            Log.Debug("SoundDevice: " + Settings.Default.SoundDeviceVersion);

            if (this.mediaPlayerService == null)
            {
                this.StartMediaService();
            }
            else
            {
                this.StopMediaService();
            }
        }

        private void buttonMute_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug("Pressed mute button");

            if (this.mediaPlayerService != null)
            {
                if (this.mediaPlayerService.IsMuted())
                {
                    this.mediaPlayerService.Unmute();
                }
                else
                {
                    this.mediaPlayerService.Mute();
                }
            }
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug("Pressed next button");

            if (this.mediaPlayerService != null)
            {
                this.mediaPlayerService.NextTrack();
            }
        }

        private void buttonLike_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug("Pressed like button");

            if (this.mediaPlayerService != null)
            {
                // The progress is taken before AddToFavourites, so the posted file name is the
                // track that was liked.
                MediaPlayerService.MediaProgress progress = this.mediaPlayerService.GetProgress();
                this.mediaPlayerService.AddToFavourites();

                // Posted on a background task so the UI thread is not blocked. Failures inside the
                // task are not observed here.
                Task task = new Task(() =>
                {
                    UpdateManager.PostLike(progress.Media.FileName, true);
                });
                task.Start();
            }
        }

        private void buttonDislike_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug("Pressed dislike button");

            if (this.mediaPlayerService != null)
            {
                MediaPlayerService.MediaProgress progress = this.mediaPlayerService.GetProgress();
                // Messages, and nothing playing, cannot be disliked. For a favourite, a dislike
                // only removes it from favourites.
                if (progress != null && progress.Media.IsMessage == 0)
                {
                    if (progress.Media.IsFavourite == 1)
                        this.mediaPlayerService.RemoveFromFavourites();
                    else
                        this.mediaPlayerService.Dislike();

                    Task task = new Task(() =>
                    {
                        UpdateManager.PostLike(progress.Media.FileName, false);
                    });
                    task.Start();
                }
            }
        }

        #endregion

        #region Error

        /// <summary>
        /// Raised by the service, possibly off the UI thread. The service is torn down first, then
        /// handled by the kind of error.
        /// </summary>
        private void mediaPlayerService_StopError(object sender, MediaPlayerError error, string message)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.ClearMediaPlayer();

                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

                switch (error)
                {
                    case MediaPlayerError.EmptyPlaylist:
                        // An empty playlist triggers a retry after three minutes, on the same
                        // StartMediaService path as the play button.
                        this.Dispatcher.DelayInvoke(TimeSpan.FromMinutes(3), () =>
                        {
                            this.StartMediaService();
                        });

                        mainWindow.ShowMessageAsync(Localization.EmptyPlaylist, Localization.EmptyPlaylistMessage);
                        break;
                    case MediaPlayerError.Unknown:
                        // Unknown errors with a null message are cleared without a dialog.
                        if (message != null)
                        {
                            mainWindow.ShowMessageAsync(Localization.PlayingErrorMessage, message);
                        }
                        break;
                }
            }));
        }

        #endregion

        private void seekBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.isProgressDragging = true;
        }

        private void seekBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.mediaPlayerService != null)
            {
                // The seek bar value is in seconds, truncated to an int.
                this.mediaPlayerService.SeekTo((int)this.seekBar.Value);
            }

            this.isProgressDragging = false;
        }

        /// <summary>
        /// A value change outside dragging, such as a click on the track, seeks at once. Changes
        /// made from code are excluded because the handler is detached.
        /// </summary>
        private void seekBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.isProgressDragging)
            {
                this.seekBar_DragCompleted(null, null);
            }
        }

        private void volumeBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            VolumeManager.Instance.Volume = this.volumeBar.Value / 10;
        }

        private void volumeBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.isVolumeDragging = false;
        }

        private void volumeBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.isVolumeDragging = true;
        }

        /// <summary>
        /// Updates from the manager are ignored while the user drags, so they do not move the thumb
        /// under the cursor.
        /// </summary>
        private void Instance_Changed(object sender, VolumeEventArgs e)
        {
            if (!this.isVolumeDragging)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Detached so the update does not feed back into the manager as a new volume.
                    this.volumeBar.ValueChanged -= volumeBar_ValueChanged;
                    this.volumeBar.Value = e.Volume * 10;
                    this.volumeBar.ValueChanged += volumeBar_ValueChanged;
                }));
            }
        }

        /// <summary>
        /// Returns the view to the stopped state. It also runs from the constructor, so every
        /// control it uses must already exist by then.
        /// </summary>
        private void ClearMediaPlayer()
        {
            this.ClearService();
            this.progressTimer.IsEnabled = false;
            this.seekBar.Value = 0;
            // A maximum of 1 keeps the slider range valid with nothing loaded.
            this.seekBar.Maximum = 1;
            this.seekBar.IsEnabled = false;

            Image img = (Image)buttonPlay.Content;
            img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/ic_play_button.png"));

            this.seekBarTotalTime.Text = PlayerView.EMPTY_TIME_PLACEHOLDER;
            this.seekBarCurrentTime.Text = PlayerView.EMPTY_TIME_PLACEHOLDER;
            this.artistText.Text = PlayerView.EMPTY_PLACEHOLDER;
            this.climateText.Text = PlayerView.EMPTY_PLACEHOLDER;
            this.titleText.Text = PlayerView.EMPTY_PLACEHOLDER;
            this.playlistText.Text = PlayerView.EMPTY_PLACEHOLDER;
            this.favouriteLabel.Visibility = System.Windows.Visibility.Hidden;

            this.buttonDislike.IsEnabled = false;
            this.buttonLike.IsEnabled = false;
            this.buttonMute.IsEnabled = false;
            this.buttonNext.IsEnabled = false;
        }

        public void ClearService()
        {
            if (this.mediaPlayerService != null)
            {
                // Unsubscribes before Release so a late stop error cannot clear the next service.
                this.mediaPlayerService.StopError -= mediaPlayerService_StopError;
                this.mediaPlayerService.Release();
                this.mediaPlayerService = null;
            }
        }

        public void ScheduleChanged()
        {
            Log.Debug("Schedule changed...");

            if (this.mediaPlayerService != null)
            {
                Log.Debug("Generating new playlist...");
                // A playlist is regenerated only while a service is running.
                this.mediaPlayerService.GeneratePlaylist();
            }
        }

        public bool IsMediaPlayerPlaying()
        {
            // Having a service counts as playing, even while it is muted.
            return this.mediaPlayerService != null;
        }
    }
}
