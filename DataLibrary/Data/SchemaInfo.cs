using System.ComponentModel.DataAnnotations.Schema;

using System.ComponentModel.DataAnnotations;

namespace DataLibrary.Data
{
    [Table("SchemaInfo")]
    public class SchemaInfo
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Version {
            get;
            set;
        }
    }
}
