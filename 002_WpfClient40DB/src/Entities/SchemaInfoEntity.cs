/*
 * A row with a caller-set Id, a SchemaId and a LastModified time; Id is the key by Entity
 * Framework's naming convention.
 */
namespace WpfClient40.DB.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations.Schema;

    public class SchemaInfoEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public DateTime LastModified { get; set; }

        public long SchemaId { get; set; }
    }
}
