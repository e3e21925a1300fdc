/*
 * Entity Framework model of a media file keyed by FileId, with collections of its history rows,
 * media layer links, playlist links and message layers, plus an optional music climate.
 */
namespace WpfClient40.DB.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A music track or a message file; the key is the server's file id.
    /// </summary>
    public class MediaEntity
    {
        /// <summary>
        /// The collections start as empty HashSets, so a new entity can take child rows at once
        /// without null checks.
        /// </summary>
        public MediaEntity()
        {
            HistoryEntities = new HashSet<HistoryEntity>();
            MediaToMediaLayerEntities = new HashSet<MediaToMediaLayerEntity>();
            MediaToPlaylistEntities = new HashSet<MediaToPlaylistEntity>();
            MessageLayerEntities = new HashSet<MessageLayerEntity>();
        }

        /// <summary>
        /// With DatabaseGeneratedOption.None, the database makes no key: FileId must be set before
        /// adding, and two entities with the same id collide.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long FileId { get; set; }

        public string FileName { get; set; }

        public string Hash { get; set; }

        public string Title { get; set; }

        public string Artist { get; set; }

        public string Genre { get; set; }

        public int IsMessage { get; set; }

        public int IsFavourite { get; set; }

        /// <summary>
        /// Nullable, so a file may have no music climate.
        /// </summary>
        public long? MusicClimate { get; set; }

        public virtual MusicClimateEntity MusicClimateEntity { get; set; }

        public virtual ICollection<HistoryEntity> HistoryEntities { get; set; }

        public virtual ICollection<MediaToMediaLayerEntity> MediaToMediaLayerEntities { get; set; }

        public virtual ICollection<MediaToPlaylistEntity> MediaToPlaylistEntities { get; set; }

        public virtual ICollection<MessageLayerEntity> MessageLayerEntities { get; set; }
    }
}
