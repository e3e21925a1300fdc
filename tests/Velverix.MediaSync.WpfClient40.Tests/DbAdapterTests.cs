using System;
using System.Collections.Generic;
using System.Linq;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Models;
using WpfClient40.DB.Entities;
using Xunit;

namespace Velverix.MediaSync.WpfClient40.Tests
{
    [Collection(TestDatabase.Name)]
    [Trait("Category", "Database")]
    public class DbAdapterTests
    {
        private static MediaEntity Media(long id, string fileName, long? climate = null)
        {
            return new MediaEntity() { FileId = id, FileName = fileName, Title = fileName, MusicClimate = climate };
        }

        private static PlaylistJSON Playlist(long id, params long[] fileIds)
        {
            return new PlaylistJSON() { Id = id, Name = "P" + id, FileIds = fileIds.ToList() };
        }

        private static Schedule Schedule(long messageId, params long[] fileIds)
        {
            return new Schedule()
            {
                MessageLayer = new List<MessageLayerJSON> { new MessageLayerJSON() { FileId = messageId, StartTime = TimeSpan.FromHours(8), HowOftenMedia = 3, HowOftenMinutes = 10 } },
                MediaLayer = new List<MediaLayerJSON> { new MediaLayerJSON() { StartDate = new DateTime(2024, 5, 1), HowOftenMedia = 2, FileIds = fileIds.ToList() } },
            };
        }

        [Fact]
        public void StoresAnUpdateAndReadsItBack()
        {
            DbAdapter.AddMusicClimates(new List<MusicClimateEntity> { new MusicClimateEntity() { Id = 1, Name = "Calm" } });
            DbAdapter.ReplaceMedia(new List<MediaEntity> { Media(11, "a.mp3", 1), Media(12, "b.mp3") });
            DbAdapter.ReplaceMessage(new List<MediaEntity> { Media(21, "m.mp3") });
            DbAdapter.ReplaceSchedule(Schedule(21, 12));
            DbAdapter.ReplacePlaylists(new List<PlaylistJSON> { Playlist(5, 12, 11) });

            Assert.Equal(new[] { "a.mp3", "b.mp3" }, DbAdapter.GetMedia().Select(x => x.FileName));
            Assert.Equal(1, Assert.Single(DbAdapter.GetMessage()).IsMessage);
            var files = DbAdapter.GetPlaylistFiles(5);
            Assert.Equal(new long[] { 12, 11 }, files.Select(x => x.FileId));
            Assert.Equal("Calm", files[1].MusicClimateEntity.Name);
            Assert.Equal("m.mp3", Assert.Single(DbAdapter.GetMessageLayers()).MediaEntity.FileName);
            Assert.Equal(12, Assert.Single(Assert.Single(DbAdapter.GetMediaLayers()).MediaToMediaLayerEntities).MediaEntity.FileId);
        }

        [Fact]
        public void ReplacePlaylistsTellsWhetherAnythingChanged()
        {
            DbAdapter.ReplaceMedia(new List<MediaEntity> { Media(41, "a.mp3"), Media(42, "b.mp3") });
            // 99 is not stored and is left out, so it makes no difference the second time.
            DbAdapter.ReplacePlaylists(new List<PlaylistJSON> { Playlist(7, 41, 42, 99) });

            Assert.False(DbAdapter.ReplacePlaylists(new List<PlaylistJSON> { Playlist(7, 41, 42, 99) }));
            Assert.True(DbAdapter.ReplacePlaylists(new List<PlaylistJSON> { Playlist(7, 42, 41) }));
            Assert.Equal(new long[] { 42, 41 }, DbAdapter.GetPlaylistFiles(7).Select(x => x.FileId));
            Assert.True(DbAdapter.ReplacePlaylists(new List<PlaylistJSON>()));
            Assert.Null(DbAdapter.GetPlaylist(7));
        }

        [Fact]
        public void CheckScheduleComparesTheStoredLayers()
        {
            DbAdapter.ReplaceMedia(new List<MediaEntity> { Media(11, "a.mp3"), Media(12, "b.mp3") });
            DbAdapter.ReplaceMessage(new List<MediaEntity> { Media(21, "m.mp3") });
            DbAdapter.ReplaceSchedule(Schedule(21, 11, 12));

            Assert.True(DbAdapter.CheckSchedule(Schedule(21, 11, 12)));
            Assert.False(DbAdapter.CheckSchedule(Schedule(21, 12, 11)));
            var schedule = Schedule(21, 11, 12);
            schedule.MessageLayer[0].OncePlay = true;
            Assert.False(DbAdapter.CheckSchedule(schedule));
        }

        [Fact]
        public void PlayDaysAndVolumeLayersChangeWithTheirValuesNotTheirOrder()
        {
            var days = new List<PlayDayJSON>
            {
                new PlayDayJSON() { Day = 1, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(20) },
                new PlayDayJSON() { Day = 2, StartTime = TimeSpan.FromHours(9), EndTime = TimeSpan.FromHours(18) },
            };
            DbAdapter.ReplacePlayDays(days);
            Assert.False(DbAdapter.DidPlayDaysChanged(Enumerable.Reverse(days).ToList()));
            days[1].EndTime = TimeSpan.FromHours(19);
            Assert.True(DbAdapter.DidPlayDaysChanged(days));

            var volumes = new List<VolumeLayerEntity>
            {
                new VolumeLayerEntity() { DayOfWeek = 3, StartTime = 1000, Volume = 5 },
                new VolumeLayerEntity() { DayOfWeek = 0, StartTime = 2000, Volume = 7 },
            };
            DbAdapter.ReplaceVolumeLayers(volumes);
            Assert.Equal(new[] { 0, 3 }, DbAdapter.GetVolumeLayers().Select(x => x.DayOfWeek));
            Assert.False(DbAdapter.DidVolumeLayersChanged(Enumerable.Reverse(volumes).ToList()));
            volumes[0].Volume = 6;
            Assert.True(DbAdapter.DidVolumeLayersChanged(volumes));
        }

        [Fact]
        public void RemoveLikesKeepsTheOnesQueuedAfterTheSentOnes()
        {
            DbAdapter.RemoveLikes(long.MaxValue);
            DbAdapter.InsertLike("a", true);
            DbAdapter.InsertLike("b", false);
            var sent = DbAdapter.GetLikes();
            DbAdapter.InsertLike("c", true);

            Assert.Equal(new[] { 1, 0 }, sent.Select(x => x.Type));
            DbAdapter.RemoveLikes(sent.Max(x => x.Id));
            Assert.Equal("c", Assert.Single(DbAdapter.GetLikes()).FileName);
        }

        [Fact]
        public void ReplaceMediaKeepsHistoryAndFavouritesOfKeptTracks()
        {
            DbAdapter.ReplaceMedia(new List<MediaEntity> { Media(31, "a.mp3"), Media(32, "b.mp3") });
            DbAdapter.SetSentHistory(DbAdapter.GetNotSentHistories());
            DbAdapter.SetAsFavourites(new List<long> { 31 });
            DbAdapter.AddHistory(31, 1000, 60);
            DbAdapter.AddHistory(32, 2000, 60);

            DbAdapter.ReplaceMedia(new List<MediaEntity> { Media(31, "new.mp3") });

            var media = Assert.Single(DbAdapter.GetMedia());
            Assert.Equal("new.mp3", media.FileName);
            Assert.Equal(1, media.IsFavourite);
            var history = Assert.Single(DbAdapter.GetNotSentHistories());
            Assert.Equal(31, history.FileId);
            DbAdapter.SetSentHistory(new List<HistoryEntity> { history });
            Assert.Empty(DbAdapter.GetNotSentHistories());
        }
    }
}
