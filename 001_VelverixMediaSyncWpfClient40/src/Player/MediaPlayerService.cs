using System;
using System.Windows.Media;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Properties;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Player
{
    /// <summary>
    /// The player as PlayerView drives it. Errors that end playback go to StopError, possibly from
    /// a background thread (GeneratePlaylist runs on the sync thread).
    /// </summary>
    class MediaPlayerService
    {
        public class MediaProgress
        {
            /// <summary>
            /// Whole seconds.
            /// </summary>
            public int Position { get; set; }

            /// <summary>
            /// Whole seconds; -1 while the length is not known.
            /// </summary>
            public int MaxPosition { get; set; }

            public bool IsMuted { get; set; }

            public MediaEntity Media { get; set; }

            public string PlaylistName { get; set; }
        }

        public event ErrorEventHandler StopError;

        private readonly PlaylistManager playlistManager;

        public MediaPlayerService(ErrorEventHandler handler)
        {
            StopError += handler;
            playlistManager = new PlaylistManager(OnError);
        }

        /// <summary>
        /// Throws UpdateException when the licence is not valid. An empty playlist is reported
        /// through StopError instead of playing.
        /// </summary>
        public void StartService()
        {
            if (!UpdateManager.CheckValidity())
            {
                throw new UpdateException(Localization.NotActiveDevice, UpdateExceptionCode.NOT_ACTIVE);
            }

            playlistManager.GeneratePlaylist();
            if (playlistManager.IsEmpty)
            {
                StopError?.Invoke(this, MediaPlayerError.EmptyPlaylist, Localization.EmptyPlaylistMessage);
            }
            else
            {
                playlistManager.Start();
            }
        }

        /// <summary>
        /// Null while nothing plays.
        /// </summary>
        public MediaProgress GetProgress()
        {
            FadingMediaPlayer player = playlistManager.Player;
            MediaEntity media = player != null && player.IsPlaying() ? player.GetPlayingMedia() : null;
            if (media == null)
            {
                return null;
            }
            return new MediaProgress()
            {
                Position = player.GetCurrentPosition(),
                MaxPosition = player.GetDuration(),
                IsMuted = IsMuted(),
                Media = media,
                PlaylistName = playlistManager.PlaylistName,
            };
        }

        public void Mute()
        {
            VolumeManager.Instance.IsMuted = true;
        }

        public void Unmute()
        {
            VolumeManager.Instance.IsMuted = false;
        }

        public bool IsMuted()
        {
            return VolumeManager.Instance.IsMuted;
        }

        public void NextTrack()
        {
            playlistManager.Player.SkipTrack();
        }

        public void SeekTo(int position)
        {
            playlistManager.Player.SeekTo(position);
        }

        public void AddToFavourites()
        {
            SetFavourite(true);
        }

        public void RemoveFromFavourites()
        {
            SetFavourite(false);
        }

        private void SetFavourite(bool favourite)
        {
            MediaEntity media = playlistManager.Player.GetPlayingMedia();
            if (media != null)
            {
                DbAdapter.SetFavourite(media.FileId, favourite);
                media.IsFavourite = favourite ? 1 : 0;
            }
        }

        /// <summary>
        /// Takes the playing track out of the playlist and skips it; if nothing is left, reports an
        /// empty playlist.
        /// </summary>
        public void Dislike()
        {
            MediaEntity media = playlistManager.Player.GetPlayingMedia();
            if (media != null)
            {
                playlistManager.Remove(media);
                if (playlistManager.IsEmpty)
                {
                    StopError?.Invoke(this, MediaPlayerError.EmptyPlaylist, Localization.EmptyPlaylistMessage);
                }
                else
                {
                    NextTrack();
                }
            }
        }

        /// <summary>
        /// Rebuilds the playlist after a schedule change; if nothing is left, reports an empty
        /// playlist.
        /// </summary>
        public void GeneratePlaylist()
        {
            playlistManager.GeneratePlaylist();
            if (playlistManager.IsEmpty)
            {
                StopError?.Invoke(this, MediaPlayerError.EmptyPlaylist, Localization.EmptyPlaylistMessage);
            }
        }

        public void Release()
        {
            playlistManager.Stop();
        }

        private void OnError(EventArgs e)
        {
            StopError?.Invoke(this, MediaPlayerError.Unknown, ((ExceptionEventArgs)e).ErrorException.Message);
        }
    }
}
