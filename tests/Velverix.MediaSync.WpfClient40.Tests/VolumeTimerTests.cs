/*
 * Tests that VolumeTimer reads the weekly volume layers stored in the database, stays enabled
 * while a later change is pending, and sets the player volume once a layer's start time has
 * passed. Each test first replaces the stored layers, since all tests share one database.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Velverix.MediaSync.WpfClient40.Code.Timers;
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Player;
using WpfClient40.DB.Entities;
using Xunit;

namespace Velverix.MediaSync.WpfClient40.Tests
{
    [Collection(TestDatabase.Name)]
    [Trait("Category", "Database")]
    public class VolumeTimerTests
    {
        [Fact]
        public void SetsTheVolumeOnceItsTimeHasPassedThenWaitsForTheNext()
        {
            // With no layers stored, a new timer starts disabled.
            DbAdapter.ReplaceVolumeLayers(new List<VolumeLayerEntity>());
            Assert.False(new VolumeTimer().Enabled);

            // The event time drops the milliseconds, so it is 1 to 2 seconds ahead.
            DateTime now = DateTime.Now;
            DbAdapter.ReplaceVolumeLayers(new List<VolumeLayerEntity>
            {
                new VolumeLayerEntity() { DayOfWeek = (int)now.DayOfWeek, StartTime = (long)now.TimeOfDay.TotalMilliseconds + 2000, Volume = 3 },
                new VolumeLayerEntity() { DayOfWeek = (int)now.AddDays(1).DayOfWeek, StartTime = 8 * 3600000, Volume = 5 },
            });
            VolumeManager.Instance.Volume = 1.0;
            var timer = new VolumeTimer();

            // The first layer is still ahead, so elapsing keeps the volume at 1.0.
            timer.Timer_Elapsed();
            Assert.True(timer.Enabled);
            Assert.Equal(1.0, VolumeManager.Instance.Volume);

            Thread.Sleep(2500);
            timer.Timer_Elapsed();
            // The stored volume 3 is applied as 0.3, a tenth.
            Assert.Equal(0.3, VolumeManager.Instance.Volume);

            // Tomorrow's change is next, so this one is not applied again.
            VolumeManager.Instance.Volume = 1.0;
            timer.Timer_Elapsed();
            Assert.True(timer.Enabled);
            Assert.Equal(1.0, VolumeManager.Instance.Volume);
        }

        [Fact]
        public void FindsTodaysWeekdayAWeekLaterWhenItsLayersHavePassed()
        {
            DateTime now = DateTime.Now;
            DbAdapter.ReplaceVolumeLayers(new List<VolumeLayerEntity>
            {
                new VolumeLayerEntity() { DayOfWeek = (int)now.DayOfWeek, StartTime = 0, Volume = 4 },
            });

            // Today's only layer started at midnight and has passed, yet the same weekday next
            // week keeps the timer enabled.
            Assert.True(new VolumeTimer().Enabled);
        }
    }
}
