/*
 * Holds one scheduled volume change: its date and time, and a level scaled down by ten.
 */
using System;

namespace Velverix.MediaSync.WpfClient40.Code.Timers
{
    class VolumeEvent
    {
        public DateTime EventDate { get; private set; }
        public double Volume { get; private set; }

        public VolumeEvent(DateTime date, long milliTime, long volumeLevel)
        {
            var time = milliTime.GetDateTime().TimeOfDay;

            EventDate = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);
            // A stored level of 7 gives 0.7.
            Volume = volumeLevel / 10.0;
        }
    }
}
