/*
 * Stores a popup message's text and TimeOut under a MessageId key that the database does not
 * generate.
 */
namespace WpfClient40.DB.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class PopupMessageEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long MessageId { get; set; }

        public string Text { get; set; }

        public long TimeOut { get; set; }
    }
}
