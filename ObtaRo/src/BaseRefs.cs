/*
 * Maps rows of the SQLite "refs" table: auto-numbered id, body text and version number.
 */
using GC_XamarinLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ObtaRo
{
	[Table("refs")]
	public class BaseRefs
	{
		
		[PrimaryKey, AutoIncrement, Column("_id")]
		public int Id { get; set; }
    	
        [Column("body")]
        public string body { get; set; }

        [Column("__version")]
        public int __version { get; set; }
    }
}
