/*
 * Every public method takes the Sync lock, opens a new context with proxies off, does one unit of
 * work and disposes the context. Music and messages share MediaEntities and are told apart by
 * IsMessage, 0 or 1. The Replace methods reconcile the server's lists with the stored rows. The
 * Did…Changed and CheckSchedule methods compare those lists with the stored rows without writing.
 * The Get methods read untracked and in a fixed order. Likes and history are queues that fill
 * locally and are emptied or marked once posted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Velverix.MediaSync.WpfClient40.Models;
using WpfClient40.DB;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Database
{
    /// <summary>
    /// All reads and writes of the local database. One lock serializes them, as the sync runs on a
    /// background thread while the player reads on the UI thread. Returned entities are plain
    /// objects: only the links a method includes are filled.
    /// </summary>
    public static class DbAdapter
    {
        /// <summary>
        /// The lock covers the whole open-work-dispose span of each call, so two writers never
        /// interleave their SaveChanges.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Without proxies the returned entities stay usable after the context is disposed.
        /// </summary>
        private static MediaSyncDbContext Open()
        {
            // Each call gets its own context, and no context outlives its call.
            var db = new MediaSyncDbContext();
            db.Configuration.ProxyCreationEnabled = false;
            return db;
        }

        public static void AddMusicClimates(List<MusicClimateEntity> climates)
        {
            lock (Sync)
            using (var db = Open())
            {
                // HashSet.Add returns false for ids already seen, so both stored climates and
                // repeats in the list are skipped. For example, stored {1} and list [1, 2, 2] add
                // a single row with id 2. Names of stored climates are not updated.
                var stored = new HashSet<long>(db.MusicClimateEntities.Select(x => x.Id));
                foreach (var climate in climates.Where(x => stored.Add(x.Id)))
                {
                    // A new entity is added instead of the given object, so nothing else the
                    // caller's object carries gets attached.
                    db.MusicClimateEntities.Add(new MusicClimateEntity() { Id = climate.Id, Name = climate.Name });
                }
                db.SaveChanges();
            }
        }

        public static List<MusicClimateEntity> GetMusicClimates()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.MusicClimateEntities.AsNoTracking().OrderBy(x => x.Id).ToList();
            }
        }

        public static void ReplaceMedia(List<MediaEntity> media)
        {
            Replace(media, 0);
        }

        public static void ReplaceMessage(List<MediaEntity> messages)
        {
            Replace(messages, 1);
        }

        /// <summary>
        /// Updates kept rows in place, so their history and playlist links survive; rows of this
        /// kind that are not in the list are deleted with their links. A mood that is not stored
        /// is left out, as its foreign key would fail.
        /// </summary>
        private static void Replace(List<MediaEntity> list, int isMessage)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Every row of both kinds is loaded and tracked. A FileId that is stored as the
                // other kind is therefore updated and switched to this kind, not added twice.
                var stored = db.MediaEntities.ToDictionary(x => x.FileId);
                var climates = new HashSet<long>(db.MusicClimateEntities.Select(x => x.Id));
                var kept = new HashSet<long>();
                var added = new List<MediaEntity>();
                foreach (var media in list)
                {
                    MediaEntity entity;
                    if (!stored.TryGetValue(media.FileId, out entity))
                    {
                        // The favourite flag comes from the list only for new rows; rows already
                        // stored keep their own flag.
                        entity = new MediaEntity() { FileId = media.FileId, IsFavourite = media.IsFavourite };
                        added.Add(entity);
                        // Putting the new entity into stored makes a repeated FileId later in the
                        // list update this entity instead of adding a second row with the same
                        // key.
                        stored.Add(entity.FileId, entity);
                    }
                    entity.FileName = media.FileName;
                    entity.Hash = media.Hash;
                    entity.Title = media.Title;
                    entity.Artist = media.Artist;
                    entity.Genre = media.Genre;
                    // A mood id that is absent from MusicClimateEntities is stored as null. For
                    // example, MusicClimate 9 with only climates {1, 2} stored becomes null.
                    entity.MusicClimate = media.MusicClimate.HasValue && climates.Contains(media.MusicClimate.Value) ? media.MusicClimate : null;
                    entity.IsMessage = isMessage;
                    kept.Add(media.FileId);
                }
                // Only rows of this kind that are absent from the list are removed; the newly
                // added rows are in kept, so they stay.
                db.MediaEntities.RemoveRange(stored.Values.Where(x => x.IsMessage == isMessage && !kept.Contains(x.FileId)));
                // One AddRange, as Add per row would scan all tracked rows each time.
                db.MediaEntities.AddRange(added);
                db.SaveChanges();
            }
        }

        public static List<MediaEntity> GetMedia()
        {
            return GetMedia(0);
        }

        public static List<MediaEntity> GetMessage()
        {
            return GetMedia(1);
        }

        private static List<MediaEntity> GetMedia(int isMessage)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Only rows of the requested kind are returned, ordered by FileId.
                return db.MediaEntities.AsNoTracking().Where(x => x.IsMessage == isMessage).OrderBy(x => x.FileId).ToList();
            }
        }

        public static int GetMediaCount()
        {
            lock (Sync)
            using (var db = Open())
            {
                // Only music rows are counted; messages are not.
                return db.MediaEntities.Count(x => x.IsMessage == 0);
            }
        }

        /// <summary>
        /// The distinct genres of the music; the filter's type list indexes this list.
        /// </summary>
        public static List<string> GetMediaTypes()
        {
            lock (Sync)
            using (var db = Open())
            {
                // Null and empty genres are left out, and the result is in alphabetical order. Any
                // change to this ordering shifts the indexes the filter uses.
                return db.MediaEntities.Where(x => x.IsMessage == 0 && x.Genre != null && x.Genre != "").Select(x => x.Genre).Distinct().OrderBy(x => x).ToList();
            }
        }

        /// <summary>
        /// Marks the given files as favourites and every other file as not.
        /// </summary>
        public static void SetAsFavourites(List<long> fileIds)
        {
            lock (Sync)
            using (var db = Open())
            {
                var favourites = new HashSet<long>(fileIds);
                // Every row is loaded, messages included. Ids in fileIds that are not stored are
                // ignored, and duplicates do no harm.
                foreach (var media in db.MediaEntities.ToList())
                {
                    media.IsFavourite = favourites.Contains(media.FileId) ? 1 : 0;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Does nothing when the file has been removed by a sync meanwhile.
        /// </summary>
        public static void SetFavourite(long fileId, bool favourite)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Find looks the row up by its key, FileId.
                var media = db.MediaEntities.Find(fileId);
                if (media != null)
                {
                    media.IsFavourite = favourite ? 1 : 0;
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// True when the stored message and media layers equal the schedule's, in order.
        /// </summary>
        public static bool CheckSchedule(Schedule schedule)
        {
            lock (Sync)
            using (var db = Open())
            {
                // ToList runs before the projection because the JSON types are built with a
                // parameterized constructor, which LINQ to Entities cannot translate.
                var messageLayers = db.MessageLayerEntities.AsNoTracking().OrderBy(x => x.Id).ToList().Select(x => new MessageLayerJSON(x));
                // The Include loads the file links that the MediaLayerJSON constructor reads to
                // build FileIds.
                var mediaLayers = db.MediaLayerEntities.AsNoTracking().Include(x => x.MediaToMediaLayerEntities).OrderBy(x => x.Id).ToList().Select(x => new MediaLayerJSON(x));
                // Equality relies on the JSON types' Equals overrides. A null layer list counts as
                // empty, so a schedule without layers matches empty tables.
                return messageLayers.SequenceEqual(schedule.MessageLayer ?? new List<MessageLayerJSON>())
                    && mediaLayers.SequenceEqual(schedule.MediaLayer ?? new List<MediaLayerJSON>());
            }
        }

        public static void ReplaceSchedule(Schedule schedule)
        {
            lock (Sync)
            using (var db = Open())
            using (var transaction = db.Database.BeginTransaction())
            {
                // All old layers are removed and the new ones added inside one transaction. If
                // anything throws before Commit, disposing the transaction rolls everything back
                // and the old schedule stays.
                db.MessageLayerEntities.RemoveRange(db.MessageLayerEntities);
                db.MediaLayerEntities.RemoveRange(db.MediaLayerEntities);
                db.SaveChanges();
                foreach (var layer in schedule.MessageLayer ?? new List<MessageLayerJSON>())
                {
                    // GetEntity adds each layer to this context; the media layer version also
                    // saves the layer and its files itself, within the open transaction.
                    layer.GetEntity(db);
                }
                foreach (var layer in schedule.MediaLayer ?? new List<MediaLayerJSON>())
                {
                    layer.GetEntity(db);
                }
                transaction.Commit();
            }
        }

        public static List<MessageLayerEntity> GetMessageLayers()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.MessageLayerEntities.AsNoTracking().Include(x => x.MediaEntity).OrderBy(x => x.Id).ToList();
            }
        }

        public static List<MediaLayerEntity> GetMediaLayers()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.MediaLayerEntities.AsNoTracking().Include(x => x.MediaToMediaLayerEntities.Select(y => y.MediaEntity)).OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Stores the playlists and their files in play order and deletes the other playlists.
        /// Files that are not stored are left out, as their foreign key would fail. Returns true
        /// when anything differed from what was stored.
        /// </summary>
        public static bool ReplacePlaylists(List<PlaylistJSON> playlists)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Playlists are loaded tracked, with their links, so edits to them are written by
                // the single SaveChanges at the end.
                var stored = db.PlaylistEntities.Include(x => x.MediaToPlaylistEntities).ToDictionary(x => x.Id);
                var mediaIds = new HashSet<long>(db.MediaEntities.Select(x => x.FileId));
                var links = new List<MediaToPlaylistEntity>();
                bool changed = false;
                foreach (var playlist in playlists)
                {
                    var given = playlist.GetEntity();
                    // Unknown files are dropped before comparing, so the order is kept. For
                    // example, stored links [5, 7] and a given list [5, 9, 7] with 9 unknown
                    // compare equal, and nothing changes.
                    var fileIds = (playlist.FileIds ?? new List<long>()).Where(mediaIds.Contains).ToList();
                    PlaylistEntity entity;
                    if (stored.TryGetValue(given.Id, out entity))
                    {
                        // Removing each matched id leaves only the playlists missing from the
                        // list, and those are deleted below.
                        stored.Remove(given.Id);
                        if (entity.Name != given.Name || entity.Properties != given.Properties || entity.FiltrationBlocked != given.FiltrationBlocked)
                        {
                            entity.Name = given.Name;
                            entity.Properties = given.Properties;
                            entity.FiltrationBlocked = given.FiltrationBlocked;
                            changed = true;
                        }
                        // Link ids give the play order, which is also how GetPlaylistFiles reads
                        // it.
                        var storedLinks = entity.MediaToPlaylistEntities.OrderBy(x => x.Id).ToList();
                        if (storedLinks.Select(x => x.MediaId).SequenceEqual(fileIds))
                        {
                            // The file list is unchanged, so no links are touched; a change in
                            // name or properties was already flagged above.
                            continue;
                        }
                        // Links are replaced wholesale, not diffed.
                        db.MediaToPlaylistEntities.RemoveRange(storedLinks);
                    }
                    else
                    {
                        db.PlaylistEntities.Add(given);
                    }
                    changed = true;
                    // New links are built with given.Id, which for a stored playlist equals the
                    // matched entity's id.
                    links.AddRange(fileIds.Select(x => new MediaToPlaylistEntity() { MediaId = x, PlaylistId = given.Id }));
                }
                db.PlaylistEntities.RemoveRange(stored.Values);
                // Deleting a playlist also counts as a change.
                changed |= stored.Count > 0;
                db.MediaToPlaylistEntities.AddRange(links);
                db.SaveChanges();
                return changed;
            }
        }

        public static List<PlaylistEntity> GetPlaylists()
        {
            lock (Sync)
            using (var db = Open())
            {
                // Playlists are ordered by name for display, unlike most reads here, which order
                // by id.
                return db.PlaylistEntities.AsNoTracking().OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Null when no playlist has this id.
        /// </summary>
        public static PlaylistEntity GetPlaylist(long id)
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.PlaylistEntities.AsNoTracking().FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary>
        /// The playlist's files in play order, with their moods.
        /// </summary>
        public static List<MediaEntity> GetPlaylistFiles(long playlistId)
        {
            lock (Sync)
            using (var db = Open())
            {
                // The projection runs after ToList, so each file comes with its included mood; the
                // order follows the link ids.
                return db.MediaToPlaylistEntities.AsNoTracking().Include(x => x.MediaEntity.MusicClimateEntity)
                    .Where(x => x.PlaylistId == playlistId).OrderBy(x => x.Id).ToList()
                    .Select(x => x.MediaEntity).ToList();
            }
        }

        /// <summary>
        /// Compares day, start time and volume of the given and the stored levels, both sorted.
        /// </summary>
        public static bool DidVolumeLayersChanged(List<VolumeLayerEntity> volumeLayers)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Both sides are sorted on all three values, so row order does not matter but
                // duplicates do. For example, [(1, 0, 50), (1, 0, 50)] differs from [(1, 0, 50)].
                Func<IEnumerable<VolumeLayerEntity>, IEnumerable<Tuple<int, long, long>>> values = list => list
                    .Select(x => Tuple.Create(x.DayOfWeek, x.StartTime, x.Volume)).OrderBy(x => x.Item1).ThenBy(x => x.Item2).ThenBy(x => x.Item3);
                return !values(volumeLayers).SequenceEqual(values(db.VolumeLayerEntities.ToList()));
            }
        }

        public static void ReplaceVolumeLayers(List<VolumeLayerEntity> volumeLayers)
        {
            lock (Sync)
            using (var db = Open())
            {
                db.VolumeLayerEntities.RemoveRange(db.VolumeLayerEntities);
                // Only the three values are copied into new entities; their ids come from the
                // database.
                db.VolumeLayerEntities.AddRange(volumeLayers.Select(x => new VolumeLayerEntity() { DayOfWeek = x.DayOfWeek, StartTime = x.StartTime, Volume = x.Volume }));
                db.SaveChanges();
            }
        }

        public static List<VolumeLayerEntity> GetVolumeLayers()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.VolumeLayerEntities.AsNoTracking().OrderBy(x => x.DayOfWeek).ThenBy(x => x.StartTime).ToList();
            }
        }

        /// <summary>
        /// Compares day, start and end time of the given and the stored play days, both sorted.
        /// </summary>
        public static bool DidPlayDaysChanged(List<PlayDayJSON> playDays)
        {
            lock (Sync)
            using (var db = Open())
            {
                Func<IEnumerable<PlayDayEntity>, IEnumerable<Tuple<int, long, long>>> values = list => list
                    .Select(x => Tuple.Create(x.DayOfWeek, x.StartTime, x.EndTime)).OrderBy(x => x.Item1).ThenBy(x => x.Item2).ThenBy(x => x.Item3);
                // Play days are converted through GetEntity first, so both sides are compared as
                // entities.
                return !values(playDays.Select(x => x.GetEntity())).SequenceEqual(values(db.PlayDayEntities.ToList()));
            }
        }

        public static void ReplacePlayDays(List<PlayDayJSON> playDays)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Deleting and re-adding share one SaveChanges.
                db.PlayDayEntities.RemoveRange(db.PlayDayEntities);
                db.PlayDayEntities.AddRange(playDays.Select(x => x.GetEntity()));
                db.SaveChanges();
            }
        }

        public static List<PlayDayEntity> GetPlayDays()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.PlayDayEntities.AsNoTracking().OrderBy(x => x.DayOfWeek).ThenBy(x => x.StartTime).ToList();
            }
        }

        /// <summary>
        /// Queues a like or dislike that could not be posted.
        /// </summary>
        public static void InsertLike(string fileName, bool like)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Type 1 marks a like and type 0 a dislike.
                db.LikeQueueEntities.Add(new LikeQueueEntity() { FileName = fileName, Type = like ? 1 : 0 });
                db.SaveChanges();
            }
        }

        public static List<LikeQueueEntity> GetLikes()
        {
            lock (Sync)
            using (var db = Open())
            {
                // Queued likes are returned oldest first by id, so the caller can pass the last id
                // it posted to RemoveLikes.
                return db.LikeQueueEntities.AsNoTracking().OrderBy(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Removes the queued likes up to and including maxId, the ones that were posted.
        /// </summary>
        public static void RemoveLikes(long maxId)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Only rows with an id up to maxId are removed; a row with a larger id stays
                // queued.
                db.LikeQueueEntities.RemoveRange(db.LikeQueueEntities.Where(x => x.Id <= maxId));
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Records one play; a file that a sync removed meanwhile gets none.
        /// </summary>
        public static void AddHistory(long fileId, long timeStamp, long playDuration)
        {
            lock (Sync)
            using (var db = Open())
            {
                // Checked first because a history row for a missing file would fail its foreign
                // key.
                if (db.MediaEntities.Any(x => x.FileId == fileId))
                {
                    db.HistoryEntities.Add(new HistoryEntity() { FileId = fileId, TimeStamp = timeStamp, PlayDuration = playDuration });
                    db.SaveChanges();
                }
            }
        }

        public static List<HistoryEntity> GetNotSentHistories()
        {
            lock (Sync)
            using (var db = Open())
            {
                // Only unsent plays are returned, oldest first.
                return db.HistoryEntities.AsNoTracking().Where(x => x.IsSent == 0).OrderBy(x => x.Id).ToList();
            }
        }

        public static void SetSentHistory(List<HistoryEntity> histories)
        {
            lock (Sync)
            using (var db = Open())
            {
                var sent = new HashSet<long>(histories.Select(x => x.Id));
                // Only unsent rows are matched by id. Ids that are not found are ignored, and
                // plays recorded after the caller's read stay unsent.
                foreach (var history in db.HistoryEntities.Where(x => x.IsSent == 0).ToList().Where(x => sent.Contains(x.Id)))
                {
                    history.IsSent = 1;
                }
                db.SaveChanges();
            }
        }

        public static void ReplaceSpecialLayerMessages(List<SpecialLayerEntity> specialLayers)
        {
            lock (Sync)
            using (var db = Open())
            {
                db.SpecialLayerEntities.RemoveRange(db.SpecialLayerEntities);
                // Only Id and Name are copied into new entities, so the ids come from the server.
                db.SpecialLayerEntities.AddRange(specialLayers.Select(x => new SpecialLayerEntity() { Id = x.Id, Name = x.Name }));
                db.SaveChanges();
            }
        }

        public static List<SpecialLayerEntity> GetSpecialLayerMessages()
        {
            lock (Sync)
            using (var db = Open())
            {
                return db.SpecialLayerEntities.AsNoTracking().OrderBy(x => x.Id).ToList();
            }
        }
    }
}
