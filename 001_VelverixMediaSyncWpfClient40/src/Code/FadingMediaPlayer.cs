namespace Velverix.MediaSync.WpfClient40.Code {
    using System;
    using System.IO;
    using System.Windows.Threading;
    using Velverix.MediaSync.WpfClient40.Player;
    using log4net;
    using System.Reflection;
    using global::WpfClient40.DB.Entities;
    using System.Security.Cryptography;

    /// <summary>
    /// Manages MediaPlayers to make an illusion of a monolithic MediaPlayer with smooth fade between items.
    /// Plays predefined playlist (of MediaEntities) and interrupts it to play awaiting messages
    /// while playlist is temporary fading.
    /// </summary>
    /// 
    // Player uses virtual clock 'every X milliseconds' instead of performing event by estimated time.
    // Descendant media players use real milliseconds by stopwatch, and their estimations might differ by seconds
    // causing unsynchronized announcements.
    // This one uses the interval for counting purposes, while review of current playlist on time enforced by
    // descendant players.
    internal class FadingMediaPlayer
    {
        public interface OnFadingMediaPlayer
        {
            void Clock();
            MediaEntity GetNextTrack(bool onlyCheck);
            void StartedPlaying(MediaEntity media);
            void OnError(EventArgs e);
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string MEDIA_FILE_EXCEPTION = "Cannot find the media file.";
        private static readonly int FAILED_MEDIA_COUNT = 3;

        // During TickDelay time starts and ends of tracks may be skipped.
        private readonly int StopCountingInterval = (PlaylistManager.clockDelay * 4)
                + (MediaPlayer.fadeTicks * MediaPlayer.fadeInterval);

        private MediaPlayerFactory factory;
        private OnFadingMediaPlayer listener;
        private DispatcherTimer clock;

        private enum FadingMediaPlayerState
        {
            IDLE, PLAYLIST, ANNOUNCING, ENDED
        }

        private FadingMediaPlayerState state;

        private MediaPlayer mainPlayer;
        private MediaPlayer announcePlayer;

        private int failedToPlayMedias;

        public FadingMediaPlayer(OnFadingMediaPlayer listener)
        {
            this.listener = listener;
            this.factory = new MediaPlayerFactory();

            clock = new DispatcherTimer();
            clock.Interval = TimeSpan.FromMilliseconds(PlaylistManager.clockDelay);
            clock.Tick += clock_Tick;
            clock.IsEnabled = false;

            state = FadingMediaPlayerState.IDLE;
        }

        /// <summary>
        /// Returns null on any exception, including a missing or undecryptable file, and callers
        /// treat null as a failed track.
        /// </summary>
        public MediaPlayer SetupPlayer(MediaEntity media)
        {
            try
            {
                MediaPlayer player = factory.GetMediaPlayer(media);

                player.FadedIn += mp_FadedIn;
                player.FadedOut += mp_FadedOut;
                if(media.IsMessage == 0)
                {
                    // Messages get no ReachingEnd, so they play to the end without a fade-out and
                    // hand over through Completed.
                    player.ReachingEnd += mp_ReachingEnd;
                }
                player.Completed += mp_Completed;
                player.Error += mp_Error;

                return player;
            }
            catch (FileNotFoundException e)
            {
                Log.Error("MediaPlayer file error: " + e.Message);
                return null;
            }
            catch (InvalidOperationException e)
            {
                Log.Error("MediaPlayer invalid operation error: " + e.Message);
                return null;
            }
            catch(CryptographicException e)
            {
                Log.Error("Decryption operation error: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                Log.Error("Unknown exception: " + e.Message);
                return null;
            }
        }

        #region events

        private void mp_FadedIn(object sender, EventArgs e)
        {
            MediaPlayer mp = (MediaPlayer)sender;

            LogPlayer("mp_FadedIn", mp);

            if (mp == mainPlayer)
            {
                // The clock runs only after the main player has fully faded in, so the listener is
                // not clocked during the fade.
                clock.IsEnabled = true;
            }
        }

        private void mp_FadedOut(object sender, EventArgs e)
        {
            MediaPlayer mp = (MediaPlayer)sender;

            LogPlayer("mp_FadedOut", mp);

            if (mp == mainPlayer)
            {
                if (mp.AwaitingAnnouncement != null)
                {
                    // Main track is paused, not returned, so mp_Completed of the announcement can
                    // fade the same track back in at the same position.
                    mp.Pause();
                    PlayAnnouncement(mp.AwaitingAnnouncement);
                }
                else
                {
                    Log.Error("Awaiting announcement is null!");
                }
            }
            else
            {
                Log.Debug("Strange media player has faded out.");
            } 
        }

        private void mp_ReachingEnd(object sender, EventArgs e)
        {
            MediaPlayer mp = (MediaPlayer)sender;

            LogPlayer("mp_ReachingEnd", mp);

            if (mp == mainPlayer)
            {
                clock.IsEnabled = false;
                
                // Peek only (onlyCheck true), so the listener's position is not advanced;
                // PlayNextTrack fetches the track for real.
                MediaEntity nextTrack = listener.GetNextTrack(true);

                // Unhooked before the fade-out because mp_FadedOut treats a main player fade-out
                // as the start of an announcement and would log an error with no awaiting
                // announcement.
                mp.FadedOut -= mp_FadedOut;
                mp.FadeOut();

                // A following music track starts now and overlaps the fade-out for a crossfade; a
                // following message, or no track yet, waits for mp_Completed so it does not play
                // over the music.
                if (nextTrack != null && nextTrack.IsMessage == 0)
                {
                    PlayNextTrack();
                }
            }
            else
            {
                Log.Debug("Strange media player is reaching end.");
            }
        }

        private void mp_Completed(object sender, EventArgs e)
        {
            failedToPlayMedias = 0;

            MediaPlayer mp = (MediaPlayer)sender;

            LogPlayer("mp_Completed", mp);

            if (mp == mainPlayer)
            {
                PlayNextTrack();
            }
            else if (mp == announcePlayer)
            {
                // Cleared before the fade-in so GetCurrentPlayer and later Completed events no
                // longer see the finished announcement.
                announcePlayer = null;

                state = FadingMediaPlayerState.PLAYLIST;
                mainPlayer.FadeIn();
            }

            // Returned only after the next player is set up, so PlayNextTrack never gets the
            // finishing player back from the factory for the next track.
            factory.ReturnMediaPlayer(mp);
        }

        private void mp_Error(object sender, EventArgs e)
        {
            // Only a missing media file is skipped; any other error, or the fourth missing file in
            // a row, goes to listener.OnError.
            if (e.GetType() == typeof(System.Windows.Media.ExceptionEventArgs) 
                && ((System.Windows.Media.ExceptionEventArgs)e).ErrorException.Message == MEDIA_FILE_EXCEPTION
                && failedToPlayMedias < FAILED_MEDIA_COUNT)
            {
                // Increment saved before mp_Completed, which resets the counter to zero, and
                // restored after it, so up to FAILED_MEDIA_COUNT missing files in a row are
                // skipped before the error reaches the listener.
                int failed = failedToPlayMedias + 1;
                mp_Completed(sender, e);
                failedToPlayMedias = failed;
            }
            else
            {
                if (listener != null)
                {
                    listener.OnError(e);
                }
            }
        }

        #endregion

        #region player

        private void clock_Tick(object sender, EventArgs e)
        {
            if (state == FadingMediaPlayerState.ENDED)
            {
                Log.Warn("Player is done and clock is still ticking.");

                clock.IsEnabled = false;
                return;
            }

            if (state == FadingMediaPlayerState.PLAYLIST)
            {
                if (mainPlayer != null)
                {
                    mainPlayer.Clock();
                    // Listener clock counts music time only; messages in the playlist are not
                    // counted.
                    if (listener != null && mainPlayer.Media.IsMessage == 0)
                    {
                        listener.Clock();
                    }
                }
                else
                {
                    Log.Error("There is no main player!");
                }
            }
            else
            {
                Log.Warn("Clock is wasting.");
            }
        }

        public void StartPlaying()
        {
            Log.Debug("startPlaying");

            PlayNextTrack();
        }

        public void StopPlaying()
        {
            Log.Debug("stopPlaying");

            clock.IsEnabled = false;
            state = FadingMediaPlayerState.ENDED;

            if (mainPlayer != null)
            {
                factory.ReturnMediaPlayer(mainPlayer);
                mainPlayer = null;
            }
            if (announcePlayer != null)
            {
                factory.ReturnMediaPlayer(announcePlayer);
                announcePlayer = null;
            }
        }

        /// <summary>
        /// Gets the next track to play and sets it up.
        /// </summary>
        private void PlayNextTrack()
        {
            // Tries at most FAILED_MEDIA_COUNT tracks whose player fails to set up; a null track
            // stops at once. Unless a player starts, nothing is left playing and the state is IDLE.
            state = FadingMediaPlayerState.IDLE;
            for (int i = 0; i < FAILED_MEDIA_COUNT; i++)
            {
                MediaEntity nextTrack = listener.GetNextTrack(false);
                if (nextTrack != null)
                {
                    mainPlayer = SetupPlayer(nextTrack);
                    if (mainPlayer != null)
                    {
                        if (nextTrack.IsMessage == 1)
                        {
                            // Messages start at full volume without a fade, so the clock is
                            // enabled here instead of in mp_FadedIn.
                            mainPlayer.Play(false);
                            clock.IsEnabled = true;
                        }
                        else
                        {
                            mainPlayer.FadeIn();
                        }
                        if (listener != null)
                        {
                            listener.StartedPlaying(nextTrack);
                        }

                        state = FadingMediaPlayerState.PLAYLIST;

                        return;
                    }
                }
                else
                {
                    Log.Error("PlayNextTrack: got null");
                    return;
                }
            }

            Log.Error("PlayNextTrack: unable to play next track");
        }

        private MediaPlayer GetCurrentPlayer()
        {
            if (state == FadingMediaPlayerState.ANNOUNCING)
            {
                if (announcePlayer != null)
                {
                    return announcePlayer;
                }
                else
                {
                    Log.Error("There is no announcing player!");
                }
            }
            else if (state == FadingMediaPlayerState.PLAYLIST)
            {
                if (mainPlayer != null)
                {
                    return mainPlayer;
                }
                else
                {
                    Log.Error("There is no main player!");
                }
            }
            else
            {
                Log.Error("Wrong state!");
            }
            return null;
        }

        #endregion

        private void PlayAnnouncement(MediaEntity message)
        {
            state = FadingMediaPlayerState.ANNOUNCING;
            
            announcePlayer = SetupPlayer(message);
            if (announcePlayer != null)
            {
                announcePlayer.Play(false);
                if (listener != null)
                {
                    listener.StartedPlaying(message);
                }
            }
            else
            {
                // On setup failure the announcement is dropped and the paused main track resumes.
                state = FadingMediaPlayerState.PLAYLIST;
                mainPlayer.FadeIn();
            }    
        }

        public void Announce(MediaEntity message)
        {
            Log.Debug("announce: " + message.FileName);

            if (state == FadingMediaPlayerState.PLAYLIST)
            {
                // Clock stops while the playlist fades out and is enabled again by mp_FadedIn once
                // the track returns.
                clock.IsEnabled = false;

                mainPlayer.AwaitingAnnouncement = message;
                mainPlayer.FadeOut();
            }
            else
            {
                Log.Error("Can not announce, wrong state!");
            }
        }

        public void SkipTrack()
        {
            MediaPlayer player = GetCurrentPlayer();
            if (player != null)
            {
                // Skipping goes through the same path as natural completion, with null args; for
                // an announcement this resumes the playlist.
                mp_Completed(player, null);
            }
        }

        public void SeekTo(int position)
        {
            MediaPlayer player = GetCurrentPlayer();
            if (player != null)
            {
                if (state == FadingMediaPlayerState.ANNOUNCING)
                {
                    player.SeekTo(position);
                }
                else if (state == FadingMediaPlayerState.PLAYLIST)
                {
                    // Seeking in the playlist is capped so the track keeps enough time left for
                    // ReachingEnd and the fade to the next track; the millisecond margin is
                    // divided by 1000, so GetDuration is taken as seconds. Never below zero for
                    // short tracks.
                    int limit = Math.Max(mainPlayer.GetDuration() - (StopCountingInterval + (PlaylistManager.clockDelay * 3 * 4)) / 1000, 0);
                    player.SeekTo(Math.Min(position, limit));
                }
            }
        }

        public MediaEntity GetPlayingMedia()
        {
            MediaPlayer player = GetCurrentPlayer();
            return player != null ? player.Media : null;
        }

        public int GetCurrentPosition()
        {
            MediaPlayer player = GetCurrentPlayer();
            // -1 means no current player, as in IDLE or ENDED.
            return player != null ? player.GetCurrentPosition() : -1;
        }

        public int GetDuration()
        {
            MediaPlayer player = GetCurrentPlayer();
            return player != null ? player.GetDuration() : -1;
        }

        public bool IsPlaying()
        {
            return state == FadingMediaPlayerState.PLAYLIST
                   || state == FadingMediaPlayerState.ANNOUNCING;
        }

        /*
         * Useful for error tracing.
         */
        private void LogPlayer(string message, MediaPlayer mp)
        {
            if (mp != null && mp.Media != null)
            {
                Log.Debug(string.Format("{0, -15}({1})", message, mp.Media.FileId));
            }
            else
            {
                Log.Debug(message);
            }
        }
    }
}
