namespace WpfClient40.DB.Entities
{
    using System.Collections.Generic;

    /// <summary>
    /// A schedule layer that puts its tracks into the playlist; dates are Java milliseconds and
    /// times milliseconds since midnight.
    /// </summary>
    public class MediaLayerEntity
    {
        public MediaLayerEntity()
        {
            MediaToMediaLayerEntities = new HashSet<MediaToMediaLayerEntity>();
        }

        public long Id { get; set; }

        public long? StartDate { get; set; }

        public long? EndDate { get; set; }

        public long? StartTime { get; set; }

        public long? EndTime { get; set; }

        public long? HowOftenMedia { get; set; }

        public virtual ICollection<MediaToMediaLayerEntity> MediaToMediaLayerEntities { get; set; }
    }
}
