/*
 * Starts the app through `AppHarness` as a tablet or a phone and checks the page type, the element
 * shown, the welcome menu and the registered renderer, with no errors on the harness loop.
 * `ElementName` reads names directly from the SQLite database that the app places in its files
 * directory. The version test starts the app three times on one home directory and edits the
 * database between starts, to show whether a start copied it again. It also checks that user
 * settings survive the copy.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using ObtaRo.Android;
using Xunit;

namespace ObtaRo.Tests
{
	/// <summary>J0: the start, on the Android stand-in, as start/ does it.</summary>
	[Collection ("App")]
	public class StartTests
	{
		/// <summary>
		/// A fresh connection is opened for each read and closed in `finally` even if the query
		/// throws, so no connection stays open into the next start.
		/// </summary>
		static string ElementName (string dbPath, int z)
		{
			var db = new SQLite.SQLiteConnection (dbPath);
			try {
				return db.ExecuteScalar<string> ("SELECT name FROM elements WHERE atomic_number = ?", z);
			} finally {
				db.Close ();
			}
		}

		[Fact]
		public void TabletStartShowsTheTabletPageWithElementOneAndTheWelcome ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				Assert.IsType<MainPageTablet> (app.Page);
				Assert.Empty (AppHarness.Loop.Errors);

				// The expected name is read from the database rather than written into the test.
				var hydrogen = ElementName (Path.Combine (app.FilesDir, TorratiaData.dbFile), 1);
				var preview = app.Elements.OfType<ElementPreview> ().Single ();
				// The label must both carry that name and be shown.
				Assert.Contains (preview.Descendants ().OfType<LabelPlus> (), l => l.FormattedTextHtml == hydrogen && AppHarness.Shows (l));
				Assert.Contains (app.Elements.OfType<WelcomeMenu> (), AppHarness.Shows);

				// The renderers registered by the app run for its views.
				Assert.IsType<PeriodicTableRenderer> (Xamarin.Forms.Platform.Android.Platform.GetRenderer (app.Elements.OfType<PeriodicTable> ().Single ()));
			}
		}

		[Fact]
		public void PhoneStartShowsThePhonePage ()
		{
			using (var app = AppHarness.Start ("phone")) {
				Assert.IsType<MainPagePhone> (app.Page);
				Assert.Empty (AppHarness.Loop.Errors);
				Assert.Contains (app.Elements.OfType<WelcomeMenu> (), AppHarness.Shows);
			}
		}

		[Fact]
		public void DatabaseIsCopiedAgainOnANewVersionKeepingTheSettings ()
		{
			string home, db;
			// The first start creates the database and writes the version name to version.txt.
			using (var app = AppHarness.Start ("tablet", versionName: "1.0-test")) {
				home = app.Home;
				db = Path.Combine (app.FilesDir, TorratiaData.dbFile);
				Assert.True (File.Exists (db));
				Assert.Equal ("1.0-test", File.ReadAllText (Path.Combine (app.FilesDir, "version.txt")));
				// The settings are changed here so the later starts can check that they persist.
				UserSettings.Instance.TempMode = TemperatureMode.K;
				UserSettings.Instance.SetupComplete = true;
			}
			// The original name is read after the app is disposed, then overwritten so that a
			// later copy can be detected.
			var original = ElementName (db, 1);
			var conn = new SQLite.SQLiteConnection (db);
			conn.Execute ("UPDATE elements SET name = 'Changed' WHERE atomic_number = 1");
			conn.Close ();

			// Same version: the database is kept.
			using (var app = AppHarness.Start ("tablet", home, "1.0-test"))
				Assert.Equal ("Changed", ElementName (db, 1));

			// New version: copied again, and the saved settings are kept.
			using (var app = AppHarness.Start ("tablet", home, "2.0-test")) {
				Assert.Equal (original, ElementName (db, 1));
				Assert.Equal ("2.0-test", File.ReadAllText (Path.Combine (app.FilesDir, "version.txt")));
				Assert.Equal (TemperatureMode.K, UserSettings.Instance.TempMode);
				Assert.True (UserSettings.Instance.SetupComplete);
				// `SetupComplete` was saved as true, so the welcome menu must stay hidden.
				Assert.DoesNotContain (app.Elements.OfType<WelcomeMenu> (), AppHarness.Shows);
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}
	}
}
