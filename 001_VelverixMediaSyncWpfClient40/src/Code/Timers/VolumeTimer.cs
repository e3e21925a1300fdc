/*
 * Applies scheduled volume levels, where each layer names a weekday, a start time and a level.
 * UpdateTimer reloads the layers and finds the next change. When that change's time passes,
 * Timer_Elapsed sets the player volume and schedules the change after it. Enabled stays false when
 * no layer exists.
 */
using Velverix.MediaSync.WpfClient40.Database;
using Velverix.MediaSync.WpfClient40.Player;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Code.Timers
{
    class VolumeTimer : ITimer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool Enabled { get; set; }

        private List<VolumeLayerEntity> volumeLayers;
        private VolumeEvent nextEvent;

        public VolumeTimer()
        {
            Enabled = false;

            UpdateTimer();
        }

        public void Timer_Elapsed()
        {
            if (nextEvent != null)
            {
                DateTime now = DateTime.Now;
                // The event's time is kept to whole seconds, so it fires on the first tick after
                // that second.
                if (nextEvent.EventDate < now)
                {
                    Enabled = false;

                    // The level arrives already scaled by VolumeEvent, so a stored 7 is applied as
                    // 0.7.
                    VolumeManager.Instance.Volume = nextEvent.Volume;

                    CheckNextEvent();
                }
            }
        }

        public void UpdateTimer()
        {
            volumeLayers = DbAdapter.GetVolumeLayers();

            CheckNextEvent();
        }

        private void CheckNextEvent()
        {
            Enabled = false;
            nextEvent = null;

            if (volumeLayers.Count() > 0)
            {
                DateTime now = DateTime.Now;

                var dayOfWeek = now.DayOfWeek;
                // Weekdays are matched by the integer value of the .NET DayOfWeek enum, where
                // Sunday is 0. Among today's layers that start at or after the current millisecond
                // of the day, the earliest wins. With layers at 09:00 and 17:00, at 12:00 the
                // 17:00 layer is chosen. At 18:00 none is left, so the loop below takes the
                // earliest layer of the next day that has one.
                VolumeLayerEntity nextVolume = volumeLayers.Where(x => x.DayOfWeek == (int)dayOfWeek && x.StartTime >= now.TimeOfDay.TotalMilliseconds).OrderBy(x => x.StartTime).FirstOrDefault();

                if (nextVolume != null)
                {
                    nextEvent = new VolumeEvent(now, nextVolume.StartTime, nextVolume.Volume);
                }
                else
                {
                    // Searches the seven following days, taking the earliest layer on each; the
                    // seventh is today's weekday a week later.
                    for (int i = 0; i < 7; i++)
                    {
                        dayOfWeek = dayOfWeek.NextDay();
                        now = now.AddDays(1);

                        nextVolume = volumeLayers.Where(x => x.DayOfWeek == (int)dayOfWeek).OrderBy(x => x.StartTime).FirstOrDefault();

                        if (nextVolume != null)
                        {
                            nextEvent = new VolumeEvent(now, nextVolume.StartTime, nextVolume.Volume);
                            break;
                        }
                    }
                }

                if (nextEvent != null)
                {
                    Log.Debug("Next volume event: " + nextEvent.EventDate + " volume: " + nextEvent.Volume);
                    Enabled = true;
                }
            }
        }
    }
}
