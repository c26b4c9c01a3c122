/*
 * Maps each row of the SQLite "bonds" table to an object, keyed by an auto-incrementing integer.
 */
using SQLite;

namespace ObtaRo
{
    [Table("bonds")]
    public class BaseBonds
    {
        [PrimaryKey]
        [AutoIncrement]
        [Column("_id")]
        public int Id { get; set; }
		
        [Column("body")]
        public string body { get; set; }

        [Column("__version")]
        public int __version { get; set; }
    }
}
