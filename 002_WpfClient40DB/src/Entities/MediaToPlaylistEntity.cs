namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// A file of a playlist; the rows of one playlist are in play order by Id.
    /// </summary>
    public class MediaToPlaylistEntity
    {
        public long Id { get; set; }

        public long MediaId { get; set; }

        public long PlaylistId { get; set; }

        public virtual MediaEntity MediaEntity { get; set; }

        public virtual PlaylistEntity PlaylistEntity { get; set; }
    }
}
