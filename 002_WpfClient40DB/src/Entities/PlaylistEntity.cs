/*
 * A playlist with its file links under an Id the database does not generate; PlaylistView matches
 * this Id against Settings.Default.DefaultPlaylistId to select the default.
 */
namespace WpfClient40.DB.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class PlaylistEntity
    {
        public PlaylistEntity()
        {
            MediaToPlaylistEntities = new HashSet<MediaToPlaylistEntity>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string Name { get; set; }

        public int Properties { get; set; }

        public int FiltrationBlocked { get; set; }

        public virtual ICollection<MediaToPlaylistEntity> MediaToPlaylistEntities { get; set; }
    }
}
