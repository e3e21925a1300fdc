namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// One play of a media file, kept until it is sent to the server.
    /// </summary>
    public class HistoryEntity
    {
        public long Id { get; set; }

        public long FileId { get; set; }

        public long PlayDuration { get; set; }

        public long TimeStamp { get; set; }

        public int IsSent { get; set; }

        public virtual MediaEntity MediaEntity { get; set; }
    }
}
