/*
 * Contract the shared MediaSyncTimer uses to tick, reload and query each child schedule.
 */
namespace Velverix.MediaSync.WpfClient40.Code.Timers
{
    interface ITimer
    {
        bool Enabled { get; set; }
        void Timer_Elapsed();
        void UpdateTimer();
    }
}
