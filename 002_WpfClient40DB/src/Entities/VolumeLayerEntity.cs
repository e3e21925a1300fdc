namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// A volume level (0 to 10) that applies from StartTime (milliseconds since midnight) of a
    /// weekday (Sunday 0).
    /// </summary>
    public class VolumeLayerEntity
    {
        public long Id { get; set; }

        public int DayOfWeek { get; set; }

        public long StartTime { get; set; }

        public long Volume { get; set; }
    }
}
