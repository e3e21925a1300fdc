/*
 * Drives the play-day and volume schedules from one System.Timers.Timer that ticks every second.
 * It runs only while at least one child schedule is enabled. Each tick asks every child to check
 * its pending event, and UpdateTimer makes every child reload its schedule. Both paths then work
 * out again whether the shared timer should keep ticking.
 */
using System.Collections.Generic;
using System.Timers;

namespace Velverix.MediaSync.WpfClient40.Code.Timers
{
    class MediaSyncTimer
    {
        private MainWindow mainWindow;

        private Timer mainTimer;

        private List<ITimer> timers;

        private readonly object lockObject = new object();

        public MediaSyncTimer(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            mainTimer = new Timer(1000);
            mainTimer.Elapsed += timer_Elapsed;
            mainTimer.Enabled = false;

            timers = new List<ITimer>();
            timers.Add(new PlayDayTimer(mainWindow));
            timers.Add(new VolumeTimer());

            UpdateTimer();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on thread-pool threads, so this lock keeps ticks and UpdateTimer
            // from running at the same time while children change their state.
            lock (lockObject)
            {
                foreach (var timer in timers)
                {
                    timer.Timer_Elapsed();
                }

                CheckIfShouldRun();
            }
        }

        public void UpdateTimer()
        {
            lock (lockObject)
            {
                foreach (var timer in timers)
                {
                    timer.UpdateTimer();
                }

                CheckIfShouldRun();
            }
        }

        /// <summary>
        /// Once every child is disabled the timer stops, and only a later UpdateTimer call can
        /// restart it.
        /// </summary>
        private void CheckIfShouldRun()
        {
            bool shouldRun = false;
            foreach (var timer in timers)
            {
                if (timer.Enabled)
                {
                    shouldRun = true;
                    break;
                }
            }

            if (mainTimer.Enabled != shouldRun)
            {
                mainTimer.Enabled = shouldRun;
            }
        }
    }
}
