namespace WpfClient40.DB.Entities
{
    /// <summary>
    /// A like (Type 1) or dislike (Type 0) that could not be posted yet.
    /// </summary>
    public class LikeQueueEntity
    {
        public long Id { get; set; }

        public string FileName { get; set; }

        public int Type { get; set; }
    }
}
