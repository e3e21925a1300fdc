/*
 * A named music climate and its media files; the database does not generate the Id key, and the
 * collection starts empty.
 */
namespace WpfClient40.DB.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class MusicClimateEntity
    {
        public MusicClimateEntity()
        {
            MediaEntities = new HashSet<MediaEntity>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string Name { get; set; }

        public virtual ICollection<MediaEntity> MediaEntities { get; set; }
    }
}
