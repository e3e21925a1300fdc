/*
 * A named special layer whose Id key must be set by the caller, since the database generates none.
 */
namespace WpfClient40.DB.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class SpecialLayerEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
