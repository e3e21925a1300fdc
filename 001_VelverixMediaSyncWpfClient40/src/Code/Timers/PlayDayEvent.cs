using System;

namespace Velverix.MediaSync.WpfClient40.Code.Timers
{
    /// <summary>
    /// A single start or stop of playback on a given calendar day.
    /// </summary>
    class PlayDayEvent
    {
        public DateTime EventDate { get; private set; }
        public EventType Type { get; private set; }

        public PlayDayEvent(DateTime date, long milliTime, EventType type)
        {
            // Only the time of day is taken from milliTime; the date comes from the date argument.
            var time = milliTime.GetDateTime().TimeOfDay;

            // Building the value from whole seconds drops any sub-second part of the stored time.
            EventDate = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);
            Type = type;
        }

        public override string ToString()
        {
            return EventDate.ToString() + " " + (Type == EventType.Start ? "START" : "STOP");
        }

        public enum EventType
        {
            Start,
            Stop,
        }
    }
}
