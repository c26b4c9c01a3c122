/*
 * Maps rows of the SQLite "headings" table, each an auto-numbered id with a body text and version.
 */
using GC_XamarinLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ObtaRo
{
	[Table("headings")]
	public class BaseHeadings
	{
		
		[PrimaryKey, AutoIncrement, Column("_id")]
		public int Id { get; set; }
    	
        [Column("body")]
        public string body { get; set; }

        [Column("__version")]
        public int __version { get; set; }
    }
}
