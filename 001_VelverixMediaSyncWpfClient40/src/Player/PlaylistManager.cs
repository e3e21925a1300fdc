using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Properties;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Player
{
    /// <summary>
    /// Decides what plays: the default playlist's downloaded files in order, repeating, filtered by
    /// the saved filter, with the schedule's message and media layers put in. While active, layers
    /// count the playlist tracks taken and, for messages, the music time clocked.
    /// </summary>
    class PlaylistManager : FadingMediaPlayer.OnFadingMediaPlayer
    {
        /// <summary>
        /// The interval of FadingMediaPlayer's clock, in ms.
        /// </summary>
        public static int clockDelay = 1000;

        private readonly object sync = new object();
        private readonly Action<EventArgs> errorCallback;
        // Layer counts by message layer Id and by minus the media layer Id; they outlive a
        // regenerated playlist, so an unchanged schedule keeps its counts and once-played layers.
        private readonly Dictionary<long, LayerCount> counts = new Dictionary<long, LayerCount>();

        private List<MediaEntity> tracks = new List<MediaEntity>();
        private List<Layer> layers = new List<Layer>();
        private int position;

        private FadingMediaPlayer player;

        private MediaEntity historyMedia;
        private DateTime historyStart;

        public string PlaylistName { get; private set; }

        public bool IsEmpty
        {
            get { return tracks.Count == 0; }
        }

        public PlaylistManager(Action<EventArgs> errorCallback)
        {
            this.errorCallback = errorCallback;
        }

        /// <summary>
        /// Null until Start and after Stop.
        /// </summary>
        public FadingMediaPlayer Player
        {
            get { return player; }
        }

        /// <summary>
        /// Reads the playlist and the layers again. The playlist continues after the last taken
        /// track if it is still in it, else from the start.
        /// </summary>
        public void GeneratePlaylist()
        {
            lock (sync)
            {
                long playlistId = Settings.Default.DefaultPlaylistId;
                PlaylistEntity playlist = DbAdapter.GetPlaylist(playlistId);
                IEnumerable<MediaEntity> files = DbAdapter.GetPlaylistFiles(playlistId).Where(IsDownloaded);
                if (Settings.Default.PrefFilter)
                {
                    if (Settings.Default.PrefFilterTypeCheck)
                    {
                        // No type selected (index -1) leaves the types unfiltered.
                        List<string> types = DbAdapter.GetMediaTypes();
                        int index = Settings.Default.PrefFilterTypeList;
                        if (index >= 0 && index < types.Count)
                        {
                            files = files.Where(x => x.Genre == types[index]);
                        }
                    }
                    if (Settings.Default.PrefFilterClimateCheck)
                    {
                        // Bit Id-1 of the mask selects climate Id, as FilterView saves it.
                        int mask = Settings.Default.PrefFilterClimateMultiList;
                        files = files.Where(x => x.MusicClimate.HasValue && (mask & (1 << (int)(x.MusicClimate.Value - 1))) != 0);
                    }
                }
                List<MediaEntity> newTracks = files.ToList();

                List<Layer> newLayers = new List<Layer>();
                foreach (MessageLayerEntity l in DbAdapter.GetMessageLayers().Where(x => IsDownloaded(x.MediaEntity)))
                {
                    newLayers.Add(new Layer() { StartDate = l.StartDate, EndDate = l.EndDate, StartTime = l.StartTime, EndTime = l.EndTime,
                        HowOftenMedia = l.HowOftenMedia, HowOftenMinutes = l.HowOftenMinutes, Once = l.OncePlay == 1,
                        Files = new List<MediaEntity> { l.MediaEntity }, Count = Count(l.Id) });
                }
                foreach (MediaLayerEntity l in DbAdapter.GetMediaLayers())
                {
                    List<MediaEntity> layerFiles = l.MediaToMediaLayerEntities.OrderBy(x => x.Id).Select(x => x.MediaEntity).Where(IsDownloaded).ToList();
                    if (layerFiles.Count > 0)
                    {
                        newLayers.Add(new Layer() { StartDate = l.StartDate, EndDate = l.EndDate, StartTime = l.StartTime, EndTime = l.EndTime,
                            HowOftenMedia = l.HowOftenMedia, Files = layerFiles, Count = Count(-l.Id) });
                    }
                }

                MediaEntity last = tracks.Count > 0 ? tracks[(position + tracks.Count - 1) % tracks.Count] : null;
                position = last != null ? newTracks.FindIndex(x => x.FileId == last.FileId) + 1 : 0;
                if (position >= newTracks.Count)
                {
                    position = 0;
                }
                tracks = newTracks;
                layers = newLayers;
                PlaylistName = playlist != null ? playlist.Name : null;
            }
        }

        /// <summary>
        /// Creates the FadingMediaPlayer and starts it with the first track.
        /// </summary>
        public void Start()
        {
            player = new FadingMediaPlayer(this);
            player.StartPlaying();
        }

        /// <summary>
        /// Stops playing and records the last item's play.
        /// </summary>
        public void Stop()
        {
            if (player != null)
            {
                player.StopPlaying();
                player = null;
            }
            WriteHistory();
        }

        /// <summary>
        /// Takes a track out of the playlist until it is generated again.
        /// </summary>
        public void Remove(MediaEntity media)
        {
            lock (sync)
            {
                int index = tracks.FindIndex(x => x.FileId == media.FileId);
                if (index >= 0)
                {
                    tracks.RemoveAt(index);
                    if (index < position)
                    {
                        position--;
                    }
                    if (position >= tracks.Count)
                    {
                        position = 0;
                    }
                }
            }
        }

        #region OnFadingMediaPlayer

        /// <summary>
        /// Adds the clock's time to the active message layers that repeat by minutes and announces
        /// the first that is due; others stay due for the next clock.
        /// </summary>
        public void Clock()
        {
            MediaEntity message = null;
            lock (sync)
            {
                DateTime now = DateTime.Now;
                foreach (Layer layer in layers.Where(x => x.HowOftenMinutes > 0 && x.IsActive(now)))
                {
                    layer.Count.Millis += clockDelay;
                    if (message == null && layer.Count.Millis >= layer.HowOftenMinutes * 60000)
                    {
                        layer.Count.Millis = 0;
                        message = layer.Take();
                    }
                }
            }
            if (message != null)
            {
                player.Announce(message);
            }
        }

        /// <summary>
        /// The next item: a due layer's file, messages first, else the next playlist track. With
        /// onlyCheck nothing advances, so the following call returns the same item. Null when the
        /// playlist is empty.
        /// </summary>
        public MediaEntity GetNextTrack(bool onlyCheck)
        {
            lock (sync)
            {
                if (tracks.Count == 0)
                {
                    return null;
                }

                DateTime now = DateTime.Now;
                Layer due = layers.FirstOrDefault(x => x.HowOftenMedia > 0 && x.Count.Tracks >= x.HowOftenMedia && x.IsActive(now));
                if (due != null)
                {
                    if (onlyCheck)
                    {
                        return due.Files[due.Count.NextFile % due.Files.Count];
                    }
                    due.Count.Tracks = 0;
                    return due.Take();
                }

                MediaEntity track = tracks[position];
                if (!onlyCheck)
                {
                    position = (position + 1) % tracks.Count;
                    foreach (Layer layer in layers.Where(x => x.IsActive(now)))
                    {
                        layer.Count.Tracks++;
                    }
                }
                return track;
            }
        }

        /// <summary>
        /// Records the previous item's play, which lasted until this one started.
        /// </summary>
        public void StartedPlaying(MediaEntity media)
        {
            WriteHistory();
            historyMedia = media;
            historyStart = DateTime.Now;
        }

        public void OnError(EventArgs e)
        {
            errorCallback(e);
        }

        #endregion

        private void WriteHistory()
        {
            if (historyMedia != null)
            {
                DbAdapter.AddHistory(historyMedia.FileId, historyStart.GetJavaTime(), (long)(DateTime.Now - historyStart).TotalMilliseconds);
                historyMedia = null;
            }
        }

        private static bool IsDownloaded(MediaEntity media)
        {
            return File.Exists(media.FileName.GetPathFromFileName());
        }

        private LayerCount Count(long key)
        {
            LayerCount count;
            if (!counts.TryGetValue(key, out count))
            {
                count = new LayerCount();
                counts.Add(key, count);
            }
            return count;
        }

        private class LayerCount
        {
            public int Tracks;
            public long Millis;
            public int NextFile;
            public bool Played;
        }

        /// <summary>
        /// A message layer (one file) or a media layer (its files in turn). Dates are Java ms and
        /// count whole days; times are ms since midnight, and a start after the end spans midnight.
        /// </summary>
        private class Layer
        {
            public long? StartDate, EndDate, StartTime, EndTime, HowOftenMedia, HowOftenMinutes;
            public bool Once;
            public List<MediaEntity> Files;
            public LayerCount Count;

            public bool IsActive(DateTime now)
            {
                long time = (long)now.TimeOfDay.TotalMilliseconds;
                long start = StartTime ?? 0;
                long end = EndTime ?? (long)TimeSpan.FromDays(1).TotalMilliseconds;
                return !Count.Played
                    && (StartDate == null || StartDate.Value.GetDateTime().Date <= now.Date)
                    && (EndDate == null || now.Date <= EndDate.Value.GetDateTime().Date)
                    && (start <= end ? start <= time && time < end : start <= time || time < end);
            }

            public MediaEntity Take()
            {
                Count.Played = Once;
                return Files[Count.NextFile++ % Files.Count];
            }
        }
    }
}
