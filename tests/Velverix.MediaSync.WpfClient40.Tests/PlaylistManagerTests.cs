using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Models;
using Velverix.MediaSync.WpfClient40.Player;
using Velverix.MediaSync.WpfClient40.Properties;
using WpfClient40.DB.Entities;
using Xunit;

namespace Velverix.MediaSync.WpfClient40.Tests
{
    /// <summary>
    /// Drives PlaylistManager through the calls FadingMediaPlayer makes. Only files created in the
    /// media folder count as downloaded.
    /// </summary>
    [Collection(TestDatabase.Name)]
    [Trait("Category", "Database")]
    public class PlaylistManagerTests
    {
        private const long PlaylistId = 900;

        public PlaylistManagerTests()
        {
            // A fresh media folder for each test keeps files from other tests from counting as
            // downloaded.
            Settings.Default.MediaPath = Path.Combine(Path.GetTempPath(), "MediaSyncTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(FileManager.MediaPath);
            Settings.Default.DefaultPlaylistId = PlaylistId;
            // The filter is off unless a test turns it on.
            Settings.Default.PrefFilter = false;
        }

        private static MediaEntity Media(long id, string genre = null, long? climate = null)
        {
            return new MediaEntity() { FileId = id, FileName = id + ".mp3", Genre = genre, MusicClimate = climate };
        }

        private static void Store(IEnumerable<MediaEntity> music, Schedule schedule, params long[] playlist)
        {
            DbAdapter.ReplaceMedia(music.ToList());
            // Messages 31 and 32 are stored for every test so that any schedule layer can refer to
            // them.
            DbAdapter.ReplaceMessage(new List<MediaEntity> { Media(31), Media(32) });
            DbAdapter.ReplaceSchedule(schedule);
            DbAdapter.ReplacePlaylists(new List<PlaylistJSON> { new PlaylistJSON() { Id = PlaylistId, Name = "Shop", FileIds = playlist.ToList() } });
        }

        private static void Download(params long[] ids)
        {
            foreach (long id in ids)
            {
                // An empty file is enough, because being in the media folder is all that makes a
                // file count as downloaded.
                File.WriteAllText((id + ".mp3").GetPathFromFileName(), "");
            }
        }

        private static PlaylistManager Generate()
        {
            // Errors reported through the callback are ignored.
            var manager = new PlaylistManager(e => { });
            manager.GeneratePlaylist();
            return manager;
        }

        private static string Take(PlaylistManager manager, int count)
        {
            // GetNextTrack(false) takes a track and advances. The tests pass true only to peek.
            return string.Join(" ", Enumerable.Range(0, count).Select(x => manager.GetNextTrack(false).FileId));
        }

        [Fact]
        public void PlaysDownloadedFilesInOrderRepeatingAndRecordsEachPlay()
        {
            Store(new[] { Media(1), Media(2), Media(3), Media(4) }, new Schedule(), 3, 1, 2, 4);
            Download(1, 3, 4);
            PlaylistManager manager = Generate();

            // Track 2 is not downloaded, so it is skipped. After track 4 the list wraps back to
            // track 3.
            Assert.Equal("3 1 4 3", Take(manager, 4));

            // A play is recorded when the next starts, and the last one on Stop.
            manager.StartedPlaying(manager.GetNextTrack(false));
            // The two tracks that follow "3 1 4 3" are 1 and 4. Starting track 4 closes the play
            // of track 1, which has lasted at least this 50 ms.
            Thread.Sleep(50);
            manager.StartedPlaying(manager.GetNextTrack(false));
            Assert.True(DbAdapter.GetNotSentHistories().Single(x => x.FileId == 1).PlayDuration >= 50);
            manager.Stop();
            Assert.Single(DbAdapter.GetNotSentHistories(), x => x.FileId == 4);
        }

        [Fact]
        public void SavedFilterSelectsTypeAndClimates()
        {
            DbAdapter.AddMusicClimates(new[] { 1, 2, 3 }.Select(x => new MusicClimateEntity() { Id = x, Name = "C" + x }).ToList());
            Store(new[] { Media(11, "Jazz", 1), Media(12, "Rock", 2), Media(13, "Rock", 3), Media(14, "Rock") }, new Schedule(), 11, 12, 13, 14);
            Download(11, 12, 13, 14);
            // Type 1 of [Jazz, Rock]; climates 1 and 3 (bits 0 and 2).
            Settings.Default.PrefFilterTypeList = 1;
            Settings.Default.PrefFilterClimateMultiList = 5;
            Settings.Default.PrefFilterTypeCheck = true;
            Settings.Default.PrefFilterClimateCheck = true;

            // The saved type and climate settings have no effect while PrefFilter is false.
            Assert.Equal("11 12 13 14", Take(Generate(), 4));
            Settings.Default.PrefFilter = true;
            // With both checks on, a track must be Rock and in climate 1 or 3. Only 13 passes, so
            // it repeats.
            Assert.Equal("13 13", Take(Generate(), 2));
            Settings.Default.PrefFilterTypeCheck = false;
            // Climate only: 11 has climate 1 and 13 has climate 3.
            Assert.Equal("11 13", Take(Generate(), 2));
            Settings.Default.PrefFilterTypeCheck = true;
            Settings.Default.PrefFilterClimateCheck = false;
            // Type only: every Rock track passes, including 14, which has no climate.
            Assert.Equal("12 13 14", Take(Generate(), 3));
        }

        [Fact]
        public void MessagesFollowEveryNTracksAndPeekingAdvancesNothing()
        {
            var schedule = new Schedule()
            {
                MessageLayer = new List<MessageLayerJSON>
                {
                    new MessageLayerJSON() { FileId = 31, HowOftenMedia = 2 },
                    new MessageLayerJSON() { FileId = 32, HowOftenMedia = 3, OncePlay = true },
                },
            };
            Store(new[] { Media(21), Media(22), Media(23) }, schedule, 21, 22, 23);
            Download(21, 22, 23, 31, 32);
            PlaylistManager manager = Generate();

            // A peek returns the next track, 21, and the following take still starts at 21.
            Assert.Equal(21, manager.GetNextTrack(true).FileId);
            Assert.Equal("21 22", Take(manager, 2));
            // After two tracks message 31 is due. Peeking twice returns it both times, because a
            // peek does not use it up.
            Assert.Equal(31, manager.GetNextTrack(true).FileId);
            Assert.Equal(31, manager.GetNextTrack(true).FileId);
            // 32 is due after three tracks, but plays only once.
            Assert.Equal("31 23 32 21 31 22 23 31 21 22 31", Take(manager, 11));
        }

        [Fact]
        public void LayersPlayOnlyInsideTheirDatesAndTimes()
        {
            DateTime now = DateTime.Now;
            // Wraps within a day. The +24 keeps the sum positive for negative hours. With now at
            // 00:30 and h = -1: (30 + 23*60) % 1440 = 1410 min, which is 23:30.
            Func<int, TimeSpan> hoursFromNow = h => TimeSpan.FromMinutes((now.TimeOfDay.TotalMinutes + (h + 24) * 60) % (24 * 60));
            var schedule = new Schedule()
            {
                MessageLayer = new List<MessageLayerJSON>
                {
                    new MessageLayerJSON() { FileId = 31, HowOftenMedia = 1, EndDate = now.Date.AddDays(-1) },
                    new MessageLayerJSON() { FileId = 32, HowOftenMedia = 1, StartTime = hoursFromNow(1), EndTime = hoursFromNow(2) },
                },
                // From an hour ago until an hour before that, across midnight: now is inside.
                MediaLayer = new List<MediaLayerJSON>
                {
                    new MediaLayerJSON() { HowOftenMedia = 2, FileIds = new List<long> { 44, 45 }, StartTime = hoursFromNow(-1), EndTime = hoursFromNow(-2) },
                },
            };
            // 44 and 45 are not in the playlist, so only the media layer plays them. Message 31
            // ended yesterday and 32 starts in an hour, so neither plays.
            Store(new[] { Media(41), Media(42), Media(44), Media(45) }, schedule, 41, 42);
            Download(41, 42, 44, 45, 31, 32);

            // After every two playlist tracks one layer track plays, and the layer alternates 44
            // and 45.
            Assert.Equal("41 42 44 41 42 45 41 42 44", Take(Generate(), 9));
        }
    }
}
