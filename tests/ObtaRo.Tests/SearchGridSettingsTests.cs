/*
 * UI tests for search, the element grid and its filters, the settings menu, the About page, the
 * welcome menu and tips, and the back button. Helpers look up labels through i18n.Translate, so
 * the tests find buttons by the same keys the app shows. Most tests call Welcome first to get past
 * the welcome menu and the settings tip that a fresh home brings. Grid and Cell reach into the
 * native views GridTableRenderer builds, and tests that restart reuse app.Home to check that
 * settings and dismissed tips persist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObtaRo.Android;
using Xamarin.Forms;
using Xunit;
using static GC_XamarinLib.i18n;

namespace ObtaRo.Tests
{
	/// <summary>J10 search, J17 table of elements, J18 settings, J19 About, J20 welcome and tips, J22 back.</summary>
	[Collection ("App")]
	public class SearchGridSettingsTests
	{
		/// <summary>
		/// Matches a button by its visible text or its accessibility label; First throws when none
		/// matches.
		/// </summary>
		static SelectorButton In (View view, string text) =>
			view.Descendants ().OfType<SelectorButton> ().First (b => b.Text == text || b.A11y == text);

		/// <summary>
		/// Finds the overlay that has a label showing the translated title. It returns null when
		/// there is none, and SingleOrDefault throws if two overlays match.
		/// </summary>
		static HelpOverlay Tip (AppHarness app, string titleKey) =>
			app.Showing<HelpOverlay> (h => h.Descendants ().OfType<LabelPlus> ().Any (l => l.Text == Translate (titleKey))).SingleOrDefault ();

		/// <summary>
		/// The overlay's first Button child is the one that closes it.
		/// </summary>
		static void CloseTip (AppHarness app, HelpOverlay tip) => app.Click (tip.Children.OfType<Button> ().First ());

		/// <summary>First run: picks a level in the welcome and closes the settings tip.</summary>
		static void Welcome (AppHarness app, string levelKey = "menus.settings.advanced")
		{
			app.Click (In (app.Showing<WelcomeMenu> ().Single (), Translate (levelKey)));
			// The settings tip must show right after the welcome, or Tip returns null and CloseTip
			// fails.
			CloseTip (app, Tip (app, "tips.setting_title"));
		}

		static SettingsMenu OpenSettings (AppHarness app)
		{
			app.Click (app.ButtonCalled (Translate ("buttons.settings")));
			return app.Showing<SettingsMenu> ().Single ();
		}

		static SearchMenu Search (AppHarness app, string text)
		{
			// Reuses an open search menu so that later queries go to the same entry, and opens the
			// menu only when none shows.
			var menu = app.Showing<SearchMenu> ().SingleOrDefault ();
			if (menu == null) {
				app.Click (app.ButtonCalled (Translate ("buttons.search")));
				menu = app.Showing<SearchMenu> ().Single ();
			}
			// Setting Text takes the place of typing, and Wait lets the result list update.
			menu.Children.OfType<Entry> ().Single ().Text = text;
			app.Wait ();
			return menu;
		}

		/// <summary>
		/// Items are cast to ElementSummary, and an empty list source gives an empty list.
		/// </summary>
		static List<ElementSummary> Results (SearchMenu menu) =>
			menu.Children.OfType<ListView> ().Single ().ItemsSource.Cast<ElementSummary> ().ToList ();

		static bool PreviewShows (AppHarness app, string text) =>
			app.Showing<ElementPreview> ().Single ().Descendants ().OfType<LabelPlus> ().Any (l => l.FormattedTextHtml == text && AppHarness.Shows (l));

		/// <summary>Opens carbon's detail view and gives its section titles once it has built them.</summary>
		static List<string> Sections (AppHarness app)
		{
			// A double tap on tile 6 opens carbon's detail view.
			app.TouchTile (6, doubleTap: true);
			// The loading overlay is found as the RelativeLayout whose background is black at 0.4
			// alpha. The titles are read only after it hides, and untitled tables are dropped.
			var spinner = app.Showing<ElementExplorer> ().Single ().Children.OfType<RelativeLayout> ().First (r => r.BackgroundColor == Color.Black.MultiplyAlpha (0.4));
			app.WaitUntil (() => !spinner.IsVisible);
			var titles = app.Showing<CustomTable> ().Select (t => t.Title).Where (t => t != null).ToList ();
			// Back closes the detail view so that the caller continues from the page behind.
			app.Back ();
			return titles;
		}

		// The grid's native table as GridTableRenderer builds it: the headings row and the list of rows.
		static (global::Android.Widget.LinearLayout headings, global::Android.Widget.ListView rows) Grid (AppHarness app)
		{
			// The renderer's Control is a RelativeLayout: child 0 is the headings row and child 1
			// the ListView of rows.
			var shell = (global::Android.Widget.RelativeLayout)((GridTableRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (app.Showing<GridTable> ().Single ())).Control;
			return ((global::Android.Widget.LinearLayout)shell.GetChildAt (0), (global::Android.Widget.ListView)shell.GetChildAt (1));
		}

		/// <summary>
		/// Cells carry the id 1000 plus the column, so column 4 is id 1004. The same lookup serves
		/// the headings row and a data row.
		/// </summary>
		static global::Android.Widget.TextView Cell (global::Android.Views.View row, int column) => (global::Android.Widget.TextView)row.FindViewById (1000 + column);

		static List<string> Column (AppHarness app, int column)
		{
			var rows = Grid (app).rows;
			// Reads the given column's text from each child row of the native list.
			return Enumerable.Range (0, rows.ChildCount).Select (i => Cell (rows.GetChildAt (i), column).Text).ToList ();
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void SearchFiltersAndOpensTheChosenElement (string device)
		{
			using (var app = AppHarness.Start (device)) {
				Welcome (app);
				// Worked example: "IR" matches Ir by symbol and Fe by its name Iron, with case
				// ignored. In descending order that gives Ir, Fe.
				var menu = Search (app, "IR");
				Assert.Equal (new [] { "Ir", "Fe" }, Results (menu).Select (e => e.symbol).OrderByDescending (s => s));
				// Setting SelectedItem chooses iron. The menu closes, and both the preview and the
				// detail view then show it.
				menu.Children.OfType<ListView> ().Single ().SelectedItem = Results (menu).Single (e => e.symbol == "Fe");
				app.Wait (1000);
				Assert.Empty (app.Showing<SearchMenu> ());
				Assert.True (PreviewShows (app, "Iron"));
				Assert.Single (app.Showing<ElementExplorer> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void GridShowsSortsFiltersAndSelectsRows (string device)
		{
			using (var app = AppHarness.Start (device)) {
				Welcome (app);
				app.Click (app.ButtonCalled (Translate ("buttons.grid")));
				var grid = app.Showing<GridHome> ().Single ();
				// At first every element is a row, with hydrogen first.
				Assert.Equal (118, Column (app, 0).Count);
				Assert.Equal ("Hydrogen (H)", Column (app, 0) [0]);
				var headings = Grid (app).headings;
				// Column 4 is the melting point in °C, and hydrogen's value is -259.16.
				Assert.Equal (Translate ("grid.columnHeadingMelting") + "(°C)", Cell (headings, 4).Text);
				Assert.Equal ("-259.16", Column (app, 4) [0]);

				// A tap on the melting point heading sorts by it, a second tap reverses; no data stays last.
				Cell (headings, 4).CallOnClick ();
				// Ascending, helium comes first; descending, carbon does. Elements with no value
				// show "–" and stay last in both directions.
				Assert.Equal ("Helium (He)", Column (app, 0) [0]);
				Assert.Equal ("–", Column (app, 4).Last ());
				Cell (headings, 4).CallOnClick ();
				Assert.Equal ("Carbon (C)", Column (app, 0) [0]);
				Assert.Equal ("–", Column (app, 4).Last ());

				// Filters & data: the d block only, without the physical properties.
				app.Click (app.ButtonCalled (Translate ("grid.filtersAndData")));
				var filters = app.Showing<TableFilterView> ().Single ();
				app.Click (In (filters.Blocks, "d"));
				// Choosing the d block and turning the second switch off leaves 40 rows. Column 4
				// then shows relative atomic mass, since the melting column is gone.
				filters.Descendants ().OfType<Switch> ().ElementAt (1).IsToggled = false;
				app.Click (In (filters, Translate ("menus.settings.done")));
				app.Wait (1000);
				Assert.Empty (app.Showing<TableFilterView> ());
				Assert.Equal (40, Column (app, 0).Count);
				Assert.Equal (Translate ("grid.columnHeadingRelAtomicMass"), Cell (Grid (app).headings, 4).Text);

				// Elements: clear, pick two rows, Done: only those show.
				app.Click (app.ButtonCalled (Translate ("grid.elements")));
				app.Click (app.ButtonCalled (Translate ("grid.clearAll")));
				// After Clear all, tapping any cell of a row picks that row. Rows 0 and 5 give
				// scandium and iron, shown in that order.
				Cell (Grid (app).rows.GetChildAt (0), 0).CallOnClick ();
				Cell (Grid (app).rows.GetChildAt (5), 2).CallOnClick ();
				app.Click (app.ButtonCalled (Translate ("menus.settings.done")));
				Assert.Equal (new [] { "Scandium (Sc)", "Iron (Fe)" }, Column (app, 0));

				// Sorted by name, the chosen rows keep that order.
				Cell (Grid (app).headings, 0).CallOnClick ();
				app.Click (app.ButtonCalled (Translate ("grid.elements")));
				app.Click (app.ButtonCalled (Translate ("grid.clearAll")));
				Cell (Grid (app).rows.GetChildAt (0), 0).CallOnClick ();
				Cell (Grid (app).rows.GetChildAt (2), 0).CallOnClick ();
				app.Click (app.ButtonCalled (Translate ("menus.settings.done")));
				Assert.Equal (new [] { "Actinium (Ac)", "Cadmium (Cd)" }, Column (app, 0));

				// The tablet closes the grid with the grid button again, the phone with the grid's
				// own home button.
				app.Click (device == "tablet" ? app.ButtonCalled (Translate ("buttons.grid")) : In (grid, Translate ("buttons.home")));
				app.Wait (1000);
				Assert.Empty (app.Showing<GridHome> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Fact]
		public void RowFiltersAndSortingWithMissingValues ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				// Works on GridTableData directly. Each case holds a filter, its argument, the
				// expected row count and a check that every active element must pass. Worked
				// example: the metal, non-metal and metalloid counts 92 + 18 + 8 add up to all
				// 118.
				var data = new GridTableData (AppGeneral.ElementSummaries.Values.ToList ());
				var cases = new (TableFilterView.Settings.FilterType?, object, int, Func<ElementSummary, bool>) [] {
					(null, null, 118, e => true),
					(TableFilterView.Settings.FilterType.Classification, Classification.Metal.Metal, 92, e => e.property == "metal"),
					(TableFilterView.Settings.FilterType.Classification, Classification.Metal.NonMetal, 18, e => e.property == "non-metal"),
					(TableFilterView.Settings.FilterType.Classification, Classification.Metal.Metalloids, 8, e => e.property == "metalloid"),
					(TableFilterView.Settings.FilterType.Block, Blocks.Block.f, 28, e => e.block == "f"),
					(TableFilterView.Settings.FilterType.Period, Classification.Period.Period6, 32, e => e.period == "6"),
					(TableFilterView.Settings.FilterType.Period, Classification.Period.Lanthanides, 14, e => e.atomic_number >= 57 && e.atomic_number <= 71),
					(TableFilterView.Settings.FilterType.Group, Classification.Group.Group18, 7, e => e.groupInt == 18),
				};
				foreach (var (filter, arg, count, match) in cases) {
					data.GenerateFilteredElements (new TableFilterView.Settings { Filter = filter, FilterArg = arg });
					Assert.Equal (count, data.RowsVisible);
					Assert.All (data.ActiveElements, e => Assert.True (match (e), e.name));
				}

				// Missing values (0) come last whichever way a column sorts.
				data.GenerateFilteredElements (null);
				// The electronegativity column is found by field name, so the test does not depend
				// on column order.
				int column = Enumerable.Range (0, data.ColumnsVisible).Single (c => data.FieldNameForColumn (c) == "electronegativity");
				foreach (var ascending in new [] { true, false }) {
					data.SortBy (column, ascending);
					var values = data.ActiveElements.Select (e => e.electronegativity).ToList ();
					int known = values.Count (v => v != 0);
					Assert.All (values.Skip (known), v => Assert.Equal (0, v));
					// Example: with known values 2.2 and 0.98 and one 0, ascending gives 0.98,
					// 2.2, 0 and descending gives 2.2, 0.98, 0.
					Assert.Equal (ascending ? values.Take (known).OrderBy (v => v) : values.Take (known).OrderByDescending (v => v), values.Take (known));
				}

				// Search: no match and an empty query list nothing; case is ignored.
				Assert.Empty (Results (Search (app, "xq")));
				// "cAL" matches calcium and californium by name, with case ignored.
				Assert.Equal (new [] { "Ca", "Cf" }, Results (Search (app, "cAL")).Select (e => e.symbol).OrderBy (s => s));
				// An empty query lists nothing rather than everything.
				Assert.Empty (Results (Search (app, "")));
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void SettingsChangeUnitLevelsSwitchesAndReset (string device)
		{
			using (var app = AppHarness.Start (device)) {
				// The introductory level leaves out atomic data, which the sections check below
				// confirms.
				Welcome (app, "menus.settings.introductory");
				var menu = OpenSettings (app);
				// The settings' scroll bar stays shown: it does not fade.
				var scroll = menu.Descendants ().OfType<ScrollViewPlus> ().Single (v => v.ShowVerticalScrollBar);
				// The renderer of the scroll view with a vertical bar has fading turned off.
				Assert.False (((ScrollViewPlusRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (scroll)).ScrollbarFadingEnabled);
				var labels = menu.Descendants ().OfType<LabelPlus> ().Select (l => l.Text).ToList ();
				Assert.Contains (Translate ("menus.settings.version") + ": 1.0", labels);
				Assert.Contains (labels, l => l.StartsWith (Translate ("menus.settings.lastsync") + ": "));
				app.Click (In (menu, Translate ("menus.settings.kelvin")));
				var switches = menu.Descendants ().OfType<Switch> ().ToList ();
				// Switch 0 is sync and switch 1 usage tracking, as the asserts that follow show.
				switches [0].IsToggled = false;
				switches [1].IsToggled = false;
				Assert.False (UserSettings.Instance.SyncEnabled);
				Assert.False (UserSettings.Instance.UsageTrackingEnabled);
				app.Click (In (menu, Translate ("menus.settings.done")));
				Assert.Empty (app.Showing<SettingsMenu> ());
				if (device == "tablet")
					Assert.True (PreviewShows (app, "13.99 K"));
				var sections = Sections (app);
				Assert.Contains (Translate ("panel.supply"), sections);
				Assert.DoesNotContain (Translate ("panel.atomic_data"), sections);

				// The atomic data section on at its full level; then the Advanced data level.
				menu = OpenSettings (app);
				var atomic = menu.Descendants ().OfType<LabelPlus> ().First (l => l.Text == Translate ("panel.atomic_data"));
				var page = ((RelativeLayout)atomic.Parent).Children;
				// The level button is taken as the child right after the atomic data label in the
				// same RelativeLayout, so it depends on that child order.
				app.Click ((SelectorButton)page [page.IndexOf (atomic) + 1]);
				app.Click (In (menu, Translate ("menus.settings.done")));
				Assert.Contains (Translate ("panel.atomic_data"), Sections (app));
				menu = OpenSettings (app);
				app.Click (In (menu, Translate ("menus.settings.advanced")));
				app.Click (In (menu, Translate ("menus.settings.done")));
				// At the Advanced level the tablet preview shows isotopes.
				if (device == "tablet")
					Assert.True (PreviewShows (app, Translate ("factbox.isotopes")));

				// The table shows temperatures in K too.
				app.Click (app.ButtonCalled (Translate ("buttons.grid")));
				Assert.Equal (Translate ("grid.columnHeadingMelting") + "(K)", Cell (Grid (app).headings, 4).Text);
				// Worked example: hydrogen's -259.16 °C plus 273.15 gives 13.99 K.
				Assert.Equal ("13.99", Column (app, 4) [0]);
				app.Back ();

				app.Click (In (OpenSettings (app), Translate ("menus.reset")));
				// Reset restores Celsius and both switches, and brings back the welcome menu.
				app.Wait (1000);
				Assert.Equal (TemperatureMode.C, UserSettings.Instance.TempMode);
				Assert.True (UserSettings.Instance.SyncEnabled && UserSettings.Instance.UsageTrackingEnabled);
				Assert.Single (app.Showing<WelcomeMenu> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Fact]
		public void LevelsSetTheSectionsAndSettingsAreReadBackAfterARestart ()
		{
			string home;
			using (var app = AppHarness.Start ("tablet")) {
				home = app.Home;
				Welcome (app);
				var menu = OpenSettings (app);
				var s = UserSettings.Instance;
				// Each level maps to nine section modes, compared in the order of the tuple below:
				// Main, FactBox, Uses, History, AtomicData, Bonds, Oxidation, Supply, Pressure.
				var expected = new Dictionary<string, UserMode [] > {
					["menus.settings.introductory"] = new [] { UserMode.Introductory, UserMode.Introductory, UserMode.Introductory, UserMode.Advanced, UserMode.Off, UserMode.Off, UserMode.Off, UserMode.Introductory, UserMode.Off },
					["menus.settings.advanced"] = Enumerable.Repeat (UserMode.Advanced, 9).ToArray (),
					["menus.settings.intermediate"] = new [] { UserMode.Advanced, UserMode.Intermediate, UserMode.Advanced, UserMode.Advanced, UserMode.Intermediate, UserMode.Off, UserMode.Off, UserMode.Introductory, UserMode.Off },
				};
				// The loop ends on intermediate, which the restart then expects as AppMode.
				foreach (var level in expected) {
					app.Click (In (menu, Translate (level.Key)));
					Assert.Equal (level.Value, new [] { s.Main, s.FactBox, s.Uses, s.History, s.AtomicData, s.Bonds, s.Oxidation, s.Supply, s.Pressure });
				}
				app.Click (In (menu, Translate ("menus.settings.fahrenheit")));
				// The first switch turns sync off, and the restart reads it back as false.
				menu.Descendants ().OfType<Switch> ().First ().IsToggled = false;
			}
			using (var app = AppHarness.Start ("tablet", home)) {
				Assert.Empty (app.Showing<WelcomeMenu> ());
				var s = UserSettings.Instance;
				// AtomicData is Intermediate because the intermediate level was the last one set.
				Assert.Equal ((UserMode.Intermediate, UserMode.Intermediate, TemperatureMode.F, false, true),
					(s.AppMode, s.AtomicData, s.TempMode, s.SyncEnabled, s.UsageTrackingEnabled));
				var menu = OpenSettings (app);
				Assert.True (In (menu, Translate ("menus.settings.fahrenheit")).IsSelected);
				Assert.True (In (menu, Translate ("menus.settings.intermediate")).IsSelected);
				Assert.False (menu.Descendants ().OfType<Switch> ().First ().IsToggled);
			}
		}

		[Fact]
		public void AboutShowsTheAboutPageAndItsCrossClosesIt ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				Welcome (app);
				app.Click (In (OpenSettings (app), Translate ("menus.about.aboutThisApp")));
				var about = app.Showing<AboutMenu> ().Single ();
				var web = (global::Android.Webkit.WebView)((WebViewFromResourceRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (about.Children.OfType<WebViewFromResource> ().Single ())).Control;
				// The WebView's HTML must equal the About.html asset next to the app's assembly.
				Assert.Equal (File.ReadAllText (Path.Combine (Path.GetDirectoryName (typeof (MainActivity).Assembly.Location), "Assets", "About.html")), web.Html);
				app.Click (In (about, Translate ("buttons.cross")));
				Assert.Empty (app.Showing<AboutMenu> ());
				Assert.Single (app.Showing<SettingsMenu> ());
				// The next back closes the settings.
				app.Back ();
				Assert.Empty (app.Showing<SettingsMenu> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void WelcomeThenSettingsTipThenTwoFingerTipOnceEach (string device)
		{
			string home;
			using (var app = AppHarness.Start (device)) {
				home = app.Home;
				// No tip shows before the welcome has been answered.
				Assert.Null (Tip (app, "tips.setting_title"));
				app.Click (In (app.Showing<WelcomeMenu> ().Single (), Translate ("menus.settings.intermediate")));
				Assert.Empty (app.Showing<WelcomeMenu> ());
				Assert.Equal ((UserMode.Intermediate, UserMode.Intermediate), (UserSettings.Instance.AppMode, UserSettings.Instance.AtomicData));
				var panel = Tip (app, "tips.setting_title").Children.OfType<RelativeLayout> ().Single ();
				var at = HelpOverlay.GetAbsoluteLocation (panel);
				// The tip's panel lies entirely within the page.
				Assert.InRange (at.X, 0, app.Page.Width - panel.Width);
				Assert.InRange (at.Y, 0, app.Page.Height - panel.Height);
				CloseTip (app, Tip (app, "tips.setting_title"));
				Assert.Null (Tip (app, "tips.setting_title"));
				// The first detail view brings up the two-finger tip, which must show for CloseTip
				// to work.
				app.TouchTile (1, doubleTap: true);
				CloseTip (app, Tip (app, "tips.twofinger_title"));
				Assert.Empty (AppHarness.Loop.Errors);
			}
			// On a second start with the same home there is no welcome and neither tip, and the
			// detail view opens directly.
			using (var app = AppHarness.Start (device, home)) {
				Assert.Empty (app.Showing<WelcomeMenu> ());
				Assert.Null (Tip (app, "tips.setting_title"));
				app.TouchTile (1, doubleTap: true);
				Assert.Single (app.Showing<ElementExplorer> ());
				Assert.Null (Tip (app, "tips.twofinger_title"));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void BackClosesTheNewestMenuFirstThenExits (string device)
		{
			using (var app = AppHarness.Start (device)) {
				Welcome (app);
				app.Click (In (OpenSettings (app), Translate ("menus.about.aboutThisApp")));
				app.Back ();
				Assert.Empty (app.Showing<AboutMenu> ());
				Assert.Single (app.Showing<SettingsMenu> ());
				app.Back ();
				Assert.Empty (app.Showing<SettingsMenu> ());
				// The page behind is open to accessibility again.
				Assert.True (app.Page.FindByName<AbsoluteLayoutA11y> ("MainFrame").A11yEnabled);
				// Search opens the search menu, because none is showing.
				Search (app, "Fe");
				app.Back ();
				Assert.Empty (app.Showing<SearchMenu> ());
				// While a menu was open, back closed it without quitting; with nothing left open,
				// back quits the loop.
				Assert.False (AppHarness.Loop.HasQuit);
				app.Back ();
				Assert.True (AppHarness.Loop.HasQuit);
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}
	}
}
