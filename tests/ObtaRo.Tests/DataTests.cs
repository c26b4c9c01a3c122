/*
 * Starts the tablet app once and reads the shipped database back through the app's own classes:
 * element summaries, a direct query by key, the headings the filters and trends use, each word in
 * the shared glossary list, and the bonds.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ObtaRo.Tests
{
	/// <summary>The shipped database, read through the app's own data classes after a start.</summary>
	[Collection ("App")]
	public class DataTests
	{
		[Fact]
		public void TheBuiltDatabaseGivesTheValuesTheJobsShow ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				// ElementSummaries is indexed by atomic number, so index 26 is iron.
				Assert.Equal (118, AppGeneral.ElementSummaries.Count);
				var iron = AppGeneral.ElementSummaries [26];
				Assert.Equal (("Iron", "Fe", "8", "4", "d", "metal"), (iron.name, iron.symbol, iron.group_num, iron.period, iron.block, iron.property));
				// Cerium (58) and uranium (92) carry the group numbers 19 and 20, stored as text.
				Assert.Equal ("19", AppGeneral.ElementSummaries [58].group_num);
				Assert.Equal ("20", AppGeneral.ElementSummaries [92].group_num);
				Assert.Equal ("H", TorratiaData.Instance ().Connection ().Get<Elements> (1).symbol);

				// Every heading the filters and trends look up, every glossary word, and the bonds.
				Assert.All (Enum.GetValues<Blocks.Block> (), b => Assert.NotNull (Headings.GetBlock (b)?.Title));
				Assert.All (Enum.GetValues<Classification.Period> (), p => Assert.NotNull (Headings.GetPeriod (p)?.Body));
				Assert.All (Enumerable.Range (1, 18), g => Assert.NotNull (Headings.GetGroup (g)?.Title));
				Assert.All (Enum.GetValues<Trends.Trend> (), t => Assert.NotNull (Headings.GetTrend (t)?.Title));
				Assert.NotNull (Headings.GetClassification (Classification.Metal.NonMetal));
				// Blank lines in the word list are skipped, and each word is trimmed before the
				// lookup.
				foreach (var word in File.ReadAllLines (Path.Combine (SharedDir, "data", "glossary-words.txt")).Where (w => w.Trim () != ""))
					Assert.NotNull (GlossaryData.Instance.Get (word.Trim ())?.Body);
				Assert.NotEmpty (AppGeneral.AllBonds);
				// The bond list must already be in ascending e_x_y order.
				Assert.Equal (AppGeneral.AllBonds.OrderBy (b => b.e_x_y).Select (b => b.e_x_y), AppGeneral.AllBonds.Select (b => b.e_x_y));
			}
		}

		/// <summary>
		/// Goes up six levels from the test binaries to the shared directory that holds
		/// data/glossary-words.txt.
		/// </summary>
		static string SharedDir => Path.GetFullPath (Path.Combine (AppContext.BaseDirectory, "../../../../../../shared"));
	}
}
