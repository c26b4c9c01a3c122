/*
 * Maps rows of the SQLite glossary table, keyed by an auto-incremented _id, with body text and a
 * __version number.
 */
using Xamarin.Forms;
using SQLite;

namespace ObtaRo
{
	[Table("glossary")]
    public class BaseGlossary
	{
		[PrimaryKey, AutoIncrement, Column("_id")]
		public int Id { get; set; }

		[Column("body")]
		public string body { get; set; }

		[Column("__version")]
		public int __version { get; set; }

	}

	public class Glossary : BaseGlossary
	{
		public Glossary() { }
	}
}
