namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// A schedule layer that puts its message into the playlist; dates are Java milliseconds and
    /// times milliseconds since midnight.
    /// </summary>
    public class MessageLayerEntity
    {
        public long Id { get; set; }

        public long? StartDate { get; set; }

        public long? EndDate { get; set; }

        public long? StartTime { get; set; }

        public long? EndTime { get; set; }

        public long MediaId { get; set; }

        public long? HowOftenMedia { get; set; }

        public long? HowOftenMinutes { get; set; }

        public int OncePlay { get; set; }

        public long StartStopDays { get; set; }

        public virtual MediaEntity MediaEntity { get; set; }
    }
}
