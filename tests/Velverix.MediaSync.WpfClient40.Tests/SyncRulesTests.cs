using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RestSharp;
using Velverix.MediaSync.WpfClient40.Code;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Models;
using Velverix.MediaSync.WpfClient40.Version;
using WpfClient40.DB;
using WpfClient40.DB.Entities;
using Xunit;

namespace Velverix.MediaSync.WpfClient40.Tests
{
    public class SyncRulesTests
    {
        [Fact]
        public void CipherRoundTripsAndRefusesForeignData()
        {
            var cipher = new SimpleCipher();
            string stored = cipher.Encrypt("secret");
            Assert.NotEqual("secret", stored);
            Assert.Equal("secret", cipher.Decrypt(stored));
            // Empty text maps to empty text in both directions.
            Assert.Equal(string.Empty, cipher.Encrypt(string.Empty));
            Assert.Equal(string.Empty, cipher.Decrypt(string.Empty));

            byte[] media = Encoding.ASCII.GetBytes("ID3 some mp3 data");
            byte[] encrypted = cipher.Encrypt(media);
            Assert.Equal(media, cipher.Decrypt(encrypted));

            // Changing one bit of encrypted data makes Decrypt throw rather than return altered
            // bytes.
            encrypted[20] ^= 1;
            Assert.Throws<CryptographicException>(() => cipher.Decrypt(encrypted));
            // Data that Encrypt did not produce, whether zero bytes or plain text, is refused.
            Assert.Throws<CryptographicException>(() => cipher.Decrypt(new byte[100]));
            Assert.Throws<CryptographicException>(() => cipher.Decrypt("plain text"));
        }

        [Fact]
        public void TimeAndWeekdayConversions()
        {
            var date = new DateTime(2026, 3, 29, 14, 5, 7, 250);
            Assert.Equal(date, date.GetJavaTime().GetDateTime());
            Assert.Equal(0L, new DateTime(1970, 1, 1).GetJavaTime());
            // A time of day stored as milliseconds since midnight keeps its time of day.
            Assert.Equal(new TimeSpan(1, 30, 0), 5400000L.GetDateTime().TimeOfDay);

            // MediaSync numbers the days Monday 1 to Sunday 7, while .NET's DayOfWeek has Sunday
            // as 0.
            Assert.Equal(1, DayOfWeek.Monday.GetMediaSyncValue());
            Assert.Equal(7, DayOfWeek.Sunday.GetMediaSyncValue());
            // NextDay wraps from Saturday to Sunday.
            Assert.Equal(DayOfWeek.Sunday, DayOfWeek.Saturday.NextDay());
        }

        [Fact]
        public void ComparisonAndHashRules()
        {
            Assert.True(((long?)null).NullableEquals(null));
            // Null equals only null, not 0.
            Assert.False(((long?)null).NullableEquals(0));
            Assert.True(((long?)3).NullableEquals(3));

            Assert.True(new List<long> { 1, 2 }.SameItemsSameOrder(new List<long> { 1, 2 }));
            Assert.False(new List<long> { 1, 2 }.SameItemsSameOrder(new List<long> { 2, 1 }));
            Assert.False(new List<long> { 1, 2 }.SameItemsSameOrder(new List<long> { 1 }));

            // Lowercase hex MD5 digest, 32 characters.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Encoding.ASCII.GetBytes("abc").GetMd5Hash());
        }

        [Fact]
        public void AppVersionComparesPartsAsNumbers()
        {
            // Parts compare as numbers: 10 > 9, although the string "1.10" sorts before "1.9".
            Assert.True(new AppVersion("1.10.0").IsNewerThan(new AppVersion("1.9.5")));
            Assert.False(new AppVersion("1.9.5").IsNewerThan(new AppVersion("1.10.0")));
            // A version with a part fewer is not newer than the same version ending in .0.
            Assert.False(new AppVersion("1.2").IsNewerThan(new AppVersion("1.2.0")));
        }

        [Fact]
        public void UpdateJsonIsReadWithTheServersNames()
        {
            // Reads Data/update.json from the test assembly's base directory.
            var response = new RestResponse { Content = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "update.json")) };
            var result = new RestSharp.Serialization.Json.JsonSerializer().Deserialize<OperationResult<Update>>(response);
            Update update = result.Data;

            Assert.True(update.IsActive);
            Assert.Equal(new[] { "one.mp3", "two.mp3" }, update.MediaList.Select(m => m.FileName));
            Assert.Equal("sale.mp3", update.MessageList.Single().FileName);
            Assert.Equal("2.1.0", update.Version);
            Assert.Equal(new List<long> { 2, 1 }, update.Playlists.Single().FileIds);
            Assert.Equal(1, update.Playlists.Single().GetEntity().FiltrationBlocked);
            Assert.Equal(new TimeSpan(8, 0, 0), update.Schedule.MessageLayer.Single().StartTime);
            Assert.Equal(new TimeSpan(18, 0, 0), update.DeviceSettings.DeviceDaysPlay.Single().EndTime);

            // Volume layers are stored per .NET weekday: MediaSync's Monday 1 and Sunday 7.
            var levels = update.Schedule.GetVolumeLayerEntity();
            Assert.Equal(new[] { 1, 0 }, levels.Select(l => l.DayOfWeek));
            // 9.5 h is stored as 34,200,000 ms since midnight.
            Assert.All(levels, l => Assert.Equal(9.5 * 3600000, l.StartTime));
        }

        [Fact]
        [Trait("Category", "Database")]
        public void MessageLayerStoredWithGetEntityReadsBackEqual()
        {
            // This class is not in the database collection, so it initialises the database itself.
            TestDatabase.Init();
            DbAdapter.ReplaceMessage(new List<MediaEntity> { new MediaEntity { FileId = 77, FileName = "msg.mp3" } });
            var layer = new MessageLayerJSON
            {
                FileId = 77,
                StartDate = new DateTime(2026, 1, 1),
                EndDate = new DateTime(2026, 12, 31),
                StartTime = new TimeSpan(7, 30, 0),
                HowOftenMedia = 0,
                HowOftenMinutes = 15,
                OncePlay = true,
            };

            MessageLayerEntity entity;
            using (var db = new MediaSyncDbContext())
            {
                entity = layer.GetEntity(db);
            }
            // A second context makes the read come from the store, not from the entity the first
            // context still holds.
            using (var db = new MediaSyncDbContext())
            {
                var stored = db.MessageLayerEntities.Single(x => x.Id == entity.Id);
                // A HowOftenMedia of 0 is stored as null. It still reads back equal on the next
                // line.
                Assert.Null(stored.HowOftenMedia);
                Assert.Equal(layer, new MessageLayerJSON(stored));
                layer.HowOftenMinutes = 20;
                // Equality includes HowOftenMinutes.
                Assert.NotEqual(layer, new MessageLayerJSON(stored));
            }
        }
    }
}
