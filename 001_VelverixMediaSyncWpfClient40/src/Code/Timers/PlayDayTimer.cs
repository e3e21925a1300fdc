/*
 * Starts and stops the media service on a weekly schedule of play days loaded from the database.
 * UpdateTimer reloads the schedule and computes the single next start or stop event. If the
 * current time already falls inside today's window, it also starts the service at once. On each
 * tick of the shared timer, Timer_Elapsed runs the pending event on the window's dispatcher thread
 * and then computes the following one. Enabled tells the shared timer whether an event is pending.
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
    class PlayDayTimer : ITimer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public bool Enabled { get; set; }

        private List<PlayDayEntity> playDays;
        private PlayDayEvent nextEvent;

        private MainWindow mainWindow;

        public PlayDayTimer(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            Enabled = false;

            UpdateTimer();
        }

        public void Timer_Elapsed()
        {
            if (nextEvent != null)
            {
                DateTime now = DateTime.Now;
                // EventDate holds whole seconds, so an event fires on the first tick after its
                // second has passed.
                if (nextEvent.EventDate < now)
                {
                    Enabled = false;

                    if (nextEvent.Type == PlayDayEvent.EventType.Start)
                    {
                        // Invoke blocks this timer thread until the UI thread has run the call, so
                        // the next event is computed only after the service has changed state.
                        mainWindow.Dispatcher.Invoke(new Action(() => { mainWindow.playerView.StartMediaService(); }));
                    }
                    else
                    {
                        mainWindow.Dispatcher.Invoke(new Action(() => { mainWindow.playerView.StopMediaService(); }));
                    }
                    CheckNextEvent();
                }
            }
        }

        public void UpdateTimer()
        {
            playDays = DbAdapter.GetPlayDays();

            CheckNextEvent();

            // Needed because today's start may already lie in the past, and then CheckNextEvent
            // schedules only today's stop.
            if (ShouldPlayNow())
            {
                Log.Debug("should play");
                mainWindow.Dispatcher.Invoke(new Action(() => { mainWindow.playerView.StartMediaService(); }));
            }
            else
            {
                Log.Debug("shouldn't play");
            }
        }

        private bool ShouldPlayNow()
        {
            DateTime now = DateTime.Now;

            var dayOfWeek = now.DayOfWeek.GetMediaSyncValue();
            // Only the first entry for a weekday is used, and the window is inclusive at both
            // ends: for 08:00–18:00, the time 18:00 itself still counts as playing.
            PlayDayEntity playDay = playDays.Where(x => x.DayOfWeek == dayOfWeek).FirstOrDefault();
            if (playDay != null)
            {
                TimeSpan startTime = playDay.StartTime.GetDateTime().TimeOfDay;
                TimeSpan endTime = playDay.EndTime.GetDateTime().TimeOfDay;

                return now.TimeOfDay >= startTime && now.TimeOfDay <= endTime;
            }

            return false;
        }

        /// <summary>
        /// Picks the nearest event. If today's entry is 08:00–18:00, at 07:00 that is today's
        /// start, at 12:00 today's stop, and at 19:00 the start on the next day that has an entry,
        /// found by the loop below.
        /// </summary>
        private void CheckNextEvent()
        {
            // Cleared first, so an empty schedule or a failed search leaves nothing pending and
            // the shared timer can stop.
            Enabled = false;
            nextEvent = null;

            if(playDays.Count() > 0)
            {
                DateTime now = DateTime.Now;

                var dayOfWeek = now.DayOfWeek;
                PlayDayEntity nextPlayDay = playDays.Where(x => x.DayOfWeek == dayOfWeek.GetMediaSyncValue()).FirstOrDefault();
                if (nextPlayDay != null)
                {
                    TimeSpan startTime = nextPlayDay.StartTime.GetDateTime().TimeOfDay;
                    TimeSpan endTime = nextPlayDay.EndTime.GetDateTime().TimeOfDay;

                    if (startTime > now.TimeOfDay)
                    {
                        nextEvent = new PlayDayEvent(now, nextPlayDay.StartTime, PlayDayEvent.EventType.Start);
                    }
                    else if (endTime > now.TimeOfDay)
                    {
                        nextEvent = new PlayDayEvent(now, nextPlayDay.EndTime, PlayDayEvent.EventType.Stop);
                    }
                }

                if (nextEvent == null)
                {
                    // On later days only the start is scheduled; the stop for that day is found
                    // once the start has fired. The seventh day is today's weekday a week later.
                    for (int i = 0; i < 7; i++)
                    {
                        dayOfWeek = dayOfWeek.NextDay();
                        now = now.AddDays(1);
                        nextPlayDay = playDays.Where(x => x.DayOfWeek == dayOfWeek.GetMediaSyncValue()).FirstOrDefault();

                        if (nextPlayDay != null)
                        {
                            nextEvent = new PlayDayEvent(now, nextPlayDay.StartTime, PlayDayEvent.EventType.Start);
                            break;
                        }
                    }
                }

                if(nextEvent != null)
                {
                    Log.Debug("Next event: " + nextEvent.ToString());
                    Enabled = true;
                }
            }
        }
    }
}
