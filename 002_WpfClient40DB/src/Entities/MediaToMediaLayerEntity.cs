/*
 * Join row that links one media file to one media layer by their ids.
 */
namespace WpfClient40.DB.Entities
{
    public class MediaToMediaLayerEntity
    {
        public long Id { get; set; }

        public long MediaId { get; set; }

        public long MediaLayerId { get; set; }

        public virtual MediaEntity MediaEntity { get; set; }

        public virtual MediaLayerEntity MediaLayerEntity { get; set; }
    }
}
