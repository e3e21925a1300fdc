namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// Opening hours of one weekday (a MediaSync weekday number); times are milliseconds since
    /// midnight.
    /// </summary>
    public class PlayDayEntity
    {
        public long Id { get; set; }

        public int DayOfWeek { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }
    }
}
