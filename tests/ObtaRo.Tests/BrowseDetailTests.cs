/*
 * Drives the app through a harness, started for each device profile, to check browsing: tile
 * previews, the element explorer's detail view, stepping to neighbours, resizing and folding
 * sections, glossary and link taps, and the picture viewer. The shared static helpers read private
 * fields by reflection and walk the Android renderer tree, so the assertions see the native text
 * that is actually drawn and not only Forms properties. Each test opens its own harness in a using
 * block and most end with Settle, which fails if the UI loop recorded any error. The last facts
 * test the rules behind these views directly: neighbour lookup, empty-row removal, category
 * colours and which sections each level shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using ObtaRo.Android;
using ObtaRo.DetailView;
using Xamarin.Forms;
using Xunit;
using AView = Android.Views.View;
using ATextView = Android.Widget.TextView;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;

namespace ObtaRo.Tests
{
	/// <summary>
	/// J1-J7: browsing the table and the element detail view, on the tablet and the phone page, with
	/// the app started as start/ does; then the rules they rest on (neighbours at the table's edges,
	/// tile colours by category, detail sections by level).
	/// </summary>
	[Collection ("App")]
	public class BrowseDetailTests
	{
		/// <summary>
		/// Atomic number of gold, the element most tests preview or open; it is also the key used
		/// for the database lookups in Db.
		/// </summary>
		const int Gold = 79;

		// ---- what a user sees and does ------------------------------------------------------

		static T Field<T> (object o, string name) =>
			(T)o.GetType ().GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (o);

		/// <summary>
		/// Depth-first walk that yields a view before its children, in child order. Unlike Visible
		/// it also descends into Gone views, so EverySectionIsDrawnWhole checks spans even in text
		/// that is hidden.
		/// </summary>
		static IEnumerable<AView> NativeTree (AView v)
		{
			yield return v;
			if (v is global::Android.Views.ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var c in NativeTree (g.GetChildAt (i)))
						yield return c;
		}

		/// <summary>The native views a renderer shows (those not Gone on the way down).</summary>
		static IEnumerable<AView> Visible (AView v)
		{
			// A Gone view cuts off its whole subtree, so children of a hidden container are never
			// yielded, whatever their own visibility is. Invisible views that are not Gone are
			// still yielded.
			if (v.Visibility == global::Android.Views.ViewStates.Gone)
				yield break;
			yield return v;
			if (v is global::Android.Views.ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var c in Visible (g.GetChildAt (i)))
						yield return c;
		}

		/// <summary>
		/// The cast throws if a table is drawn by any renderer other than CustomTableAndroid; J2
		/// asserts that type for every section before relying on it.
		/// </summary>
		static CustomTableAndroid Native (CustomTable t) => (CustomTableAndroid)Xamarin.Forms.Platform.Android.Platform.GetRenderer (t);

		/// <summary>
		/// Texts of every visible native TextView under the section's renderer, in tree order. J4
		/// relies on a folded section's values dropping out of this list.
		/// </summary>
		static List<string> Texts (CustomTable t) => Visible (Native (t)).OfType<ATextView> ().Select (v => v.Text).ToList ();

		/// <summary>
		/// Returns null when no explorer is showing, which the tests use to check that it has
		/// closed; it throws if more than one is showing.
		/// </summary>
		static ElementExplorer Explorer (AppHarness app) => app.Showing<ElementExplorer> ().SingleOrDefault ();

		/// <summary>
		/// Single throws unless exactly one DetailViewInner is inside the explorer. Calling this
		/// with no explorer open fails on the null that Explorer returns.
		/// </summary>
		static DetailViewInner Detail (AppHarness app) => Explorer (app).Descendants ().OfType<DetailViewInner> ().Single ();

		/// <summary>The element name at the top of the detail view.</summary>
		static string DetailName (AppHarness app) => Detail (app).Descendants ().OfType<LabelPlus> ().First ().Text;

		/// <summary>
		/// Sections are listed in descendant order, which is the order J2 compares titles in;
		/// untitled tables such as the header are included.
		/// </summary>
		static List<CustomTable> Sections (AppHarness app) => Detail (app).Descendants ().OfType<CustomTable> ().ToList ();

		/// <summary>
		/// Single throws if the title is missing or repeated, so a section hidden by the current
		/// level fails here instead of giving empty texts.
		/// </summary>
		static CustomTable Section (AppHarness app, string title) => Sections (app).Single (t => t.Title == title);

		/// <summary>Waits (in real time: the detail view builds its sections with Task.Delay) until the explorer's spinner has gone.</summary>
		static void WaitLoaded (AppHarness app)
		{
			// The spinner is a private field of the explorer, read by reflection once and then
			// polled. The explorer that is open now must be the one that finishes loading.
			var spinner = Field<VisualElement> (Explorer (app), "Spinner");
			// Polls with a limit of 20 passed to WaitUntil; the message names the failure instead
			// of leaving a bare false.
			Assert.True (app.WaitUntil (() => !spinner.IsVisible, 20), "the detail view did not finish loading");
			// One further wait after the spinner hides, so that work queued behind it has run
			// before the sections are read.
			app.Wait ();
		}

		/// <summary>Runs the clock on past the explorer's fades, then checks that nothing reached the UI loop.</summary>
		static void Settle (AppHarness app)
		{
			app.Wait (6000);
			// The error list is checked only after the clock has run on, so exceptions raised by
			// delayed callbacks are counted too.
			Assert.Empty (AppHarness.Loop.Errors);
		}

		/// <summary>
		/// Single: exactly one ElementPreview must be among the harness's elements.
		/// </summary>
		static ElementPreview Preview (AppHarness app) => app.Elements.OfType<ElementPreview> ().Single ();

		/// <summary>
		/// Only labels the harness counts as shown are kept. The HTML form is preferred where it is
		/// set, so superscripts arrive as &lt;sup&gt; tags, as J1's electron configuration and
		/// density checks expect; each text is trimmed.
		/// </summary>
		static List<string> PreviewTexts (AppHarness app) =>
			Preview (app).Descendants ().OfType<LabelPlus> ().Where (AppHarness.Shows).Select (l => (l.FormattedTextHtml ?? l.Text).Trim ()).ToList ();

		/// <summary>
		/// Reads one column for an element straight from the app's SQLite file, so the assertions
		/// compare what the views show with the stored value.
		/// </summary>
		static string Db (AppHarness app, string column, int z)
		{
			// A new connection is opened on each call and closed in finally, even when the query
			// throws.
			var db = new SQLite.SQLiteConnection (System.IO.Path.Combine (app.FilesDir, TorratiaData.dbFile));
			try {
				// Only the atomic number is a bound parameter. The column name is part of the
				// statement text, so it must name a real column of the elements table.
				// ExecuteScalar returns the first column of the first row.
				return db.ExecuteScalar<string> ("SELECT " + column + " FROM elements WHERE atomic_number = ?", z);
			} finally {
				db.Close ();
			}
		}

		/// <summary>
		/// When the view is a group it is offered the event through OnInterceptTouchEvent first.
		/// The result of that call is discarded, and OnTouchEvent always receives the event as
		/// well.
		/// </summary>
		static void Touch (AView v, MotionEventActions action, float [] xs, float [] ys)
		{
			// xs and ys hold one coordinate per pointer, matched by index.
			var e = MotionEvent.Obtain (action, xs, ys);
			(v as global::Android.Views.ViewGroup)?.OnInterceptTouchEvent (e);
			v.OnTouchEvent (e);
		}

		/// <summary>Two fingers down on the detail view, moved by (dx, dy) px and lifted.</summary>
		static void TwoFingerSwipe (AppHarness app, float dx, float dy)
		{
			// The detail view's renderer is cast to ScrollViewPlusRenderer; the cast fails if the
			// detail view is drawn any other way.
			var r = (ScrollViewPlusRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (Detail (app));
			// Fixed start point. The second finger goes down 150 px to the right of the first and
			// moves in step with it.
			float x = 400, y = 600;
			// The full two-pointer sequence: Down for the first finger, PointerDown with both,
			// four Moves, PointerUp with both, then Up for the finger that is left.
			Touch (r, MotionEventActions.Down, new [] { x }, new [] { y });
			Touch (r, MotionEventActions.PointerDown, new [] { x, x + 150 }, new [] { y, y });
			// The drag is split into quarters. For dx = -300 the first finger passes x = 325, 250,
			// 175 and 100.
			for (int i = 1; i <= 4; i++)
				Touch (r, MotionEventActions.Move, new [] { x + dx * i / 4, x + 150 + dx * i / 4 }, new [] { y + dy * i / 4, y + dy * i / 4 });
			Touch (r, MotionEventActions.PointerUp, new [] { x + dx, x + 150 + dx }, new [] { y + dy, y + dy });
			Touch (r, MotionEventActions.Up, new [] { x + dx }, new [] { y + dy });
			// Lets the swipe's effect reach the UI before the caller waits for the next element to
			// load.
			app.Wait ();
		}

		/// <summary>A finger down and up on a native text view (TapTextView raises its click for a short tap).</summary>
		static void TapNative (AppHarness app, AView v)
		{
			// Down and then Up at (5, 5), 50 apart on the harness clock, so the press is short
			// enough to count as a tap.
			v.OnTouchEvent (MotionEvent.Obtain (0, 0, MotionEventActions.Down, 5, 5, 0));
			app.Wait (50);
			v.OnTouchEvent (MotionEvent.Obtain (0, 0, MotionEventActions.Up, 5, 5, 0));
			app.Wait ();
		}

		/// <summary>
		/// Returns the substrings that ClickableSpans cover, read from their start and end in the
		/// SpannableStringBuilder. Text that is not such a builder yields an empty list through the
		/// null-conditional chain.
		/// </summary>
		static List<string> Underlined (ATextView v) =>
			(v.TextFormatted as global::Android.Text.SpannableStringBuilder)?
				.GetSpans (0, v.Text.Length, Java.Lang.Class.FromType (typeof (global::Android.Text.Style.ClickableSpan)))
				.Select (s => {
					// The builder is cast again inside the lambda because the null-conditional
					// chain outside it has no variable to reuse.
					var b = (global::Android.Text.SpannableStringBuilder)v.TextFormatted;
					return v.Text.Substring (b.GetSpanStart (s), b.GetSpanEnd (s) - b.GetSpanStart (s));
				}).ToList () ?? new List<string> ();

		/// <summary>Double-taps a tile and waits until the detail view has loaded.</summary>
		static void OpenDetail (AppHarness app, int z)
		{
			// Assert.NotNull fails fast if the double tap opened no explorer, before WaitLoaded
			// would dereference null.
			app.TouchTile (z, doubleTap: true);
			Assert.NotNull (Explorer (app));
			WaitLoaded (app);
		}

		// ---- J1 ---------------------------------------------------------------------------------

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J1_TappingATilePreviewsThatElement (string device)
		{
			using (var app = AppHarness.Start (device)) {
				// A single tap only previews; the explorer must stay closed, as checked below.
				app.TouchTile (Gold);

				var shown = PreviewTexts (app);
				Assert.Contains ("Gold", shown);
				Assert.Contains ("Au", shown);
				Assert.Contains ("79", shown);
				// The atomic mass must match the stored text exactly, so any reformatting of the
				// value in the preview breaks this assertion.
				Assert.Contains (Db (app, "rel_atomic_mass_pres", Gold), shown);
				Assert.DoesNotContain ("Hydrogen", shown);
				Assert.Null (Explorer (app));

				var images = Preview (app).Descendants ().OfType<Image> ().Where (AppHarness.Shows)
					.Select (i => ((FileImageSource)i.Source).File).ToList ();
				// The thumbnail is the local file that LocalThumbImageFromURL derives from the
				// stored state-image URL.
				Assert.Contains (AppGeneral.LocalThumbImageFromURL (Db (app, "image_state_url", Gold)), images);
				Assert.Equal ("element78_image_state_url_m.jpg", images [0]);

				// The key values are checked only in the tablet preview. The phone preview is
				// checked above for the common fields only.
				if (device == "tablet") {
					// The key values of the data level (Advanced by default).
					Assert.Contains ("Key isotopes", shown);
					Assert.Contains ("First ionisation energy", shown);
					Assert.Contains (shown, s => s.StartsWith ("[Xe] 4f<sup>14</sup> 5d<sup>10</sup> 6s<sup>1</sup>"));
					Assert.Contains (Db (app, "density_density_pres", Gold) + " g cm<sup>-3</sup>", shown);
					Assert.Contains (AppGeneral.LocalThumbImageFromURL (Db (app, "image_usage_url", Gold)), images);

					// The intermediate level shows the state and temperatures instead.
					UserSettings.Instance.AppMode = UserMode.Intermediate;
					// Iron is previewed after the level change. Its state and melting temperature
					// in °C are expected where the advanced values appeared.
					app.TouchTile (26);
					shown = PreviewTexts (app);
					Assert.Contains ("Iron", shown);
					Assert.Contains ("Solid", shown);
					Assert.Contains ("1538°C", shown);
				}
				Settle (app);
			}
		}

		// ---- J2 ---------------------------------------------------------------------------------

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J2_DoubleTapOrDetailsButtonOpensTheDetailViewWithEverySection (string device)
		{
			using (var app = AppHarness.Start (device)) {
				OpenDetail (app, Gold);
				Assert.Equal ("Gold", DetailName (app));

				// Untitled tables, such as the header, are left out of the list. The expected
				// titles are those of the default Advanced level, in this order.
				var titles = Sections (app).Where (t => t.Title != null).Select (t => t.Title).ToList ();
				Assert.Equal (new [] { "Fact box", "Uses and properties", "History", "Atomic data", "Bond enthalpies",
					"Oxidation states and isotopes", "Supply risk", "Pressure and temperature data" }, titles);
				// Every section is drawn by CustomTableAndroid, with the element's values.
				Assert.All (Sections (app), t => Assert.IsType<CustomTableAndroid> (Native (t)));
				// The first section is the untitled header. It carries the discovery note and the
				// metal classification.
				var header = Texts (Sections (app) [0]);
				Assert.Contains ("Known since ancient times", header);
				Assert.Contains ("Metal", header);
				var facts = Texts (Section (app, "Fact box"));
				Assert.Contains ("11", facts);
				Assert.Contains ("1064.18", facts);
				Assert.Contains ("7440-57-5", facts);
				Assert.Contains (Texts (Section (app, "History")), s => s.StartsWith ("Gold has been prized"));
				Assert.Contains ("2.54", Texts (Section (app, "Atomic data")));
				Assert.Contains ("Au–Au", Texts (Section (app, "Bond enthalpies")));
				Assert.Contains ("3, 1", Texts (Section (app, "Oxidation states and isotopes")));
				// The trailing space is part of the expected cell text.
				Assert.Contains ("129 ", Texts (Section (app, "Pressure and temperature data")));
				// The supply-risk ranking is searched in every section, titled or not.
				Assert.Contains (Sections (app), t => Texts (t).Contains ("1st China"));

				// Back closes it; the preview's Details button opens it for the previewed element.
				app.Back ();
				// Back must remove the explorer entirely, so Explorer returns null.
				Assert.Null (Explorer (app));
				app.TouchTile (26);
				// Details opens the explorer for the element being previewed (iron), not for gold,
				// the last element shown in detail.
				app.Click (app.ButtonCalled ("Details"));
				WaitLoaded (app);
				Assert.Equal ("Iron", DetailName (app));
				Assert.Contains ("1538", Texts (Section (app, "Fact box")));
				Settle (app);
			}
		}

		// ---- J3 ---------------------------------------------------------------------------------

		static MiniNavigator Navigator (AppHarness app) => Field<MiniNavigator> (Explorer (app), "Navigator");

		/// <summary>The element the mini navigator shows highlighted (its renderer's white cell).</summary>
		static int Marked (AppHarness app)
		{
			// The highlighted element is found by comparing each cell's background with
			// SelectedColour converted to an Android colour; Single throws unless exactly one cell
			// matches.
			var nav = Navigator (app);
			var r = (MiniNavigatorRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (nav);
			// ElementViewLookup, a private field of the renderer, maps each atomic number to its
			// native cell.
			var lookup = Field<Dictionary<int, AView>> (r, "ElementViewLookup");
			return lookup.Single (p => p.Value.BackgroundColor == Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid (MiniNavigator.SelectedColour)).Key;
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J3_NeighbourTilesAndTwoFingerSwipeLoadTheNeighbour (string device)
		{
			using (var app = AppHarness.Start (device)) {
				OpenDetail (app, Gold);
				// On the phone no SimpleElementWidget is showing with the detail view, and the
				// Navigate button brings up the neighbour buttons.
				if (device == "phone") {
					Assert.Empty (app.Showing<SimpleElementWidget> ());
					app.Click (app.ButtonCalled ("Navigate"));
				}
				// The four neighbours of gold, named by their tiles.
				foreach (var name in new [] { "Silver", "Roentgenium", "Platinum", "Mercury" })
					Assert.Contains (app.Showing<SelectorButton> (), b => b.A11y == name);

				// Mercury (80) is gold's right-hand neighbour.
				app.Click (app.ButtonCalled ("Mercury"));
				WaitLoaded (app);
				Assert.Equal ("Mercury", DetailName (app));
				Assert.True (AppHarness.Shows (Navigator (app)), "the mini navigator shows after a step");
				Assert.Equal (80, Marked (app));

				// Two fingers dragged to the left bring the element on the right; dragged down, the one above.
				TwoFingerSwipe (app, -300, 0);
				WaitLoaded (app);
				Assert.Equal ("Thallium", DetailName (app));
				Assert.Equal (81, Marked (app));
				TwoFingerSwipe (app, 0, 300);
				WaitLoaded (app);
				Assert.Equal ("Indium", DetailName (app));
				Assert.Equal (49, Marked (app));
				Assert.True (AppHarness.Shows (Navigator (app)));

				// Closed and opened again, the explorer still follows a swipe, one step at a time.
				app.Back ();
				// After reopening, one swipe from gold must reach mercury (80). Reaching thallium
				// (81) would mean the swipe was handled twice.
				OpenDetail (app, Gold);
				TwoFingerSwipe (app, -300, 0);
				WaitLoaded (app);
				Assert.Equal ("Mercury", DetailName (app));
				Settle (app);
			}
		}

		// ---- J4 ---------------------------------------------------------------------------------

		[Theory]
		[InlineData ("tablet", 3, 2)]
		[InlineData ("phone", 2, 1)]
		public void J4_BiggerSmallerAndSectionTitlesChangeTheLayout (string device, int smallColumns, int largeColumns)
		{
			using (var app = AppHarness.Start (device)) {
				OpenDetail (app, Gold);
				// A fresh start uses the Small size. The column count depends on both device and
				// size: 3 then 2 on the tablet, 2 then 1 on the phone.
				Assert.Equal (DetailViewInner.GridSize.Small, UserSettings.Instance.DetailViewSize);
				Assert.Equal (smallColumns, Section (app, "Fact box").Contents.Cols);

				// Larger rebuilds the sections, so it needs the same loading wait as a change of
				// element.
				app.Click (app.ButtonCalled ("Larger"));
				WaitLoaded (app);
				Assert.Equal (DetailViewInner.GridSize.Large, UserSettings.Instance.DetailViewSize);
				Assert.Equal (largeColumns, Section (app, "Fact box").Contents.Cols);
				Assert.Contains ("1064.18", Texts (Section (app, "Fact box")));

				app.Click (app.ButtonCalled ("Smaller"));
				WaitLoaded (app);
				Assert.Equal (DetailViewInner.GridSize.Small, UserSettings.Instance.DetailViewSize);
				Assert.Equal (smallColumns, Section (app, "Fact box").Contents.Cols);

				// A tap on the title folds the section to its title, a second tap opens it again.
				var facts = Section (app, "Fact box");
				// titleView is the renderer's private title TextView. A click on it toggles
				// whether the section is shown.
				var title = Field<ATextView> (Native (facts), "titleView");
				// The open height is kept so it can be compared exactly after the section is
				// opened again.
				double open = facts.HeightRequest;
				title.CallOnClick ();
				app.Wait ();
				Assert.False (facts.Shown);
				Assert.DoesNotContain ("1064.18", Texts (facts));
				// Folded down to its title, the section must be less than a quarter of its open
				// height.
				Assert.True (facts.HeightRequest < open / 4);
				title.CallOnClick ();
				app.Wait ();
				Assert.True (facts.Shown);
				Assert.Contains ("1064.18", Texts (facts));
				Assert.Equal (open, facts.HeightRequest);
				Settle (app);
			}
		}

		// ---- J5 ---------------------------------------------------------------------------------

		// Tablet only: the phone runs the same CustomTableAndroid code for this.
		[Fact]
		public void J5_AnUnderlinedTermShowsItsGlossaryEntry ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				OpenDetail (app, Gold);
				var facts = Native (Section (app, "Fact box"));
				// Single: exactly one visible text view may read this label.
				var term = Visible (facts).OfType<ATextView> ().Single (v => v.Text == "Melting point (°C)");
				// Only "Melting point" is underlined, not the unit that follows it.
				Assert.Equal (new [] { "Melting point" }, Underlined (term));

				// A touch, not CallOnClick, so the press and release reach the text view as a
				// short tap.
				TapNative (app, term);
				// The entry is fetched under its glossary key so that the popup can be compared
				// with its title and body.
				var entry = GlossaryData.Instance.Get ("melting_point");
				// glossaryView is a public field of the section renderer, so no reflection is
				// needed here.
				var popup = facts.glossaryView;
				Assert.NotNull (popup);
				Assert.Equal (global::Android.Views.ViewStates.Visible, popup.Visibility);
				Assert.StartsWith (entry.Title, popup.Text);
				Assert.Contains (entry.Body, popup.Text);

				// Tapping the popup closes it.
				popup.CallOnClick ();
				// Closing sets the popup to Gone; it is not removed.
				Assert.Equal (global::Android.Views.ViewStates.Gone, popup.Visibility);
				Settle (app);
			}
		}

		// ---- J6 ---------------------------------------------------------------------------------

		// Tablet only: the phone runs the same CustomTableAndroid code for this.
		[Fact]
		public void J6_ChemSpiderIdOpensTheLink ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				OpenDetail (app, Gold);
				// The cell text starts with the id and may carry more after it; only the id itself
				// must be underlined.
				var id = Visible (Native (Section (app, "Fact box"))).OfType<ATextView> ().Single (v => v.Text.StartsWith ("22381"));
				Assert.Equal (new [] { "22381" }, Underlined (id));
				id.CallOnClick ();
				app.Wait ();
				// Host.OpenedUris must hold exactly one URI, equal to the link stored for gold.
				Assert.Equal (new [] { new Uri (Db (app, "chemspider_link", Gold)) }, Host.OpenedUris);
				Settle (app);
			}
		}

		// ---- J7 ---------------------------------------------------------------------------------

		static PictureViewer Viewer (AppHarness app) => app.Showing<PictureViewer> ().SingleOrDefault ();

		static string ViewerAddress (AppHarness app)
		{
			// The picture is the content of the viewer's only GestureContainer and must use a
			// UriImageSource, so the address read here is the remote one.
			var picture = (Image)Viewer (app).Descendants ().OfType<GestureContainer> ().Single ().Content;
			return ((UriImageSource)picture.Source).Uri.ToString ();
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J7_AThumbnailWarnsOnceThenShowsTheFullPicture (string device)
		{
			using (var app = AppHarness.Start (device)) {
				app.TouchTile (Gold);
				// The first shown image in the preview is the thumbnail that is tapped.
				var thumbnail = Preview (app).Descendants ().OfType<Image> ().First (AppHarness.Shows);
				app.Tap (thumbnail);

				// The first tap on a thumbnail must bring up exactly one WarningBox and no viewer.
				var warning = app.Showing<WarningBox> ().Single ();
				var texts = warning.Descendants ().OfType<LabelPlus> ().Select (l => l.Text).ToList ();
				Assert.Contains ("Internet connection", texts);
				Assert.Contains (texts, t => t.StartsWith ("Showing this picture needs an internet connection"));
				Assert.Null (Viewer (app));

				// The switch is turned on before Continue. The second picture below must then open
				// with no warning.
				warning.Descendants ().OfType<Switch> ().Single ().IsToggled = true;
				app.Click (warning.Descendants ().OfType<SelectorButton> ().Single (b => b.Text == "Continue"));
				Assert.Empty (app.Showing<WarningBox> ());
				var state = Db (app, "image_state_url", Gold);
				// The full picture's address replaces the stored URL's ending "f.jpg" with
				// "1K.jpg". For example, a stored …/x_f.jpg becomes …/x_1K.jpg.
				Assert.Equal (state.Substring (0, state.Length - "f.jpg".Length) + "1K.jpg", ViewerAddress (app));

				// Closed with back; the next picture (here from the detail view) opens without the warning.
				app.Back ();
				// Back must close the viewer as well.
				Assert.Null (Viewer (app));
				OpenDetail (app, Gold);
				var uses = Native (Section (app, "Uses and properties"));
				// The first visible ImageView in the uses section is clicked directly.
				Visible (uses).OfType<global::Android.Widget.ImageView> ().First ().CallOnClick ();
				app.Wait ();
				Assert.Empty (app.Showing<WarningBox> ());
				Assert.EndsWith ("_1K.jpg", ViewerAddress (app));
				// The full uses picture must be in the same directory as the state image, compared
				// up to the last slash.
				Assert.StartsWith (state.Substring (0, state.LastIndexOf ('/')), ViewerAddress (app));
				Settle (app);
			}
		}

		// ---- the rules ----------------------------------------------------------------------------

		[Fact]
		public void NeighbourLookupStopsAtTheTableEdgesAndCrossesTheFBlockRows ()
		{
			// Each case maps an atomic number to its expected neighbour above, below, left and
			// right, with null where the table ends.
			var t = PeriodicTableHelper.Instance;
			// (above, below, left, right)
			var cases = new Dictionary<int, (int?, int?, int?, int?)> {
				// The f-block rows 58-71 and 90-103 have their own above and below: cerium has
				// nothing above it and thorium nothing below. Lanthanum (57) sits in group 3 with
				// 39 above it and 89 below it.
				[1] = (null, 3, null, 2),       // hydrogen: top-left corner
				[2] = (null, 10, 1, 3),         // helium: top-right
				[87] = (55, null, 86, 88),      // francium: bottom of group 1
				[89] = (57, null, 88, 90),      // actinium: nothing in the f rows below it
				[112] = (80, null, 111, 113),
				[118] = (86, null, 117, null),  // oganesson: last element
				[58] = (null, 90, 57, 59),      // cerium: lanthanide row, actinide row below
				[71] = (null, 103, 70, 72),
				[90] = (58, null, 89, 91),      // thorium: lanthanide above
				[103] = (71, null, 102, 104),
				[57] = (39, 89, 56, 58),
				[79] = (47, 111, 78, 80),
			};
			// The comparisons use nullable ints, so at an edge the lookup must return null; a zero
			// there would fail.
			foreach (var (z, (above, below, left, right)) in cases) {
				Assert.True (above == t.getElementAbove (z), "above " + z);
				Assert.True (below == t.getElementBelow (z), "below " + z);
				Assert.True (left == t.getElementToLeft (z, true), "left " + z);
				Assert.True (right == t.getElementToRight (z, true), "right " + z);
			}
		}

		[Fact]
		public void DroppingEmptyRowsKeepsSpanWidthsAndTheItemsTable ()
		{
			// Two columns, 50 and 60 wide, three rows of 20, and padding of 4.
			var contents = new CustomTable.TableContents (new [] { 50, 60 }, new [] { 20, 20, 20 }) { Padding = 4 };
			var spanned = new CustomTable.LabelItem { Text = "spans both columns" };
			var single = new CustomTable.LabelItem { Text = "one cell" };
			contents.AddItem (spanned, 0, 0, 2);
			contents.AddItem (single, 1, 2);
			// Building the table sets the Parent of each item; this is checked again after the
			// rows change.
			var table = new CustomTable (null, false, Color.Red, contents);

			contents.removeEmptyRows ();
			Assert.Equal (2, contents.Rows);
			// The spanning cell's width must stay 50 + 60 + 4 = 114, both columns plus the padding
			// between them, with its span of 2 kept.
			Assert.Equal ((114, 2), (contents.cellContents [0, 0].Width, contents.cellContents [0, 0].ColSpan));
			Assert.Same (single, contents.cellContents [1, 1].Content);
			Assert.Same (table, spanned.Parent);
			Assert.Same (table, single.Parent);
		}

		[Fact]
		public void TilesAreColouredByCategory ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				// Only the ElementWidget children of the single PeriodicTable are counted, one for
				// each of the 118 elements.
				var tiles = app.Elements.OfType<PeriodicTable> ().Single ().Children.OfType<ElementWidget> ().ToList ();
				Assert.Equal (118, tiles.Count);
				// A tile's colour is the background of its first LabelPlus.
				Color Colour (int z) => tiles.Single (w => w.AtomicNumber == z).Descendants ().OfType<LabelPlus> ().First ().BackgroundColor;

				// Each array is one category. Its first member sets the colour that the rest must
				// share.
				var categories = new [] {
					new [] { 1 },                 // hydrogen
					new [] { 3, 11, 55, 87 },      // alkali metals
					new [] { 4, 12, 56, 88 },      // alkaline earth metals
					new [] { 21, 26, 47, 79, 72, 112 }, // groups 3-12
					new [] { 57, 58, 64, 71 },     // lanthanides
					new [] { 89, 90, 92, 103 },    // actinides
					new [] { 5, 13, 81, 113 }, new [] { 6, 14, 82, 114 }, new [] { 7, 15, 83, 115 },
					new [] { 8, 16, 84, 116 }, new [] { 9, 17, 85, 117 }, new [] { 2, 10, 54, 118 },
				};
				foreach (var members in categories)
					Assert.All (members, z => Assert.Equal (Colour (members [0]), Colour (z)));
				// The number of distinct colours equals the number of categories, so no two
				// categories share one.
				Assert.Equal (categories.Length, categories.Select (m => Colour (m [0])).Distinct ().Count ());
				Assert.Equal (Color.FromHex ("B5CAD5"), Colour (1));
				Assert.Equal (Color.FromHex ("5BC2E7"), Colour (26));
				// Every tile has its category colour, none is left black.
				Assert.DoesNotContain (tiles, w => Colour (w.AtomicNumber) == Color.Black || Colour (w.AtomicNumber) == Color.Default);
				Settle (app);
			}
		}

		/// <summary>
		/// Switches the open explorer to element z and waits for it to load, so an explorer must
		/// already be open. Returns the titled sections in order.
		/// </summary>
		static List<string> SectionTitles (AppHarness app, int z)
		{
			Explorer (app).SetElement (z);
			WaitLoaded (app);
			return Sections (app).Where (t => t.Title != null).Select (t => t.Title).ToList ();
		}

		[Fact]
		public void DetailSectionsFollowTheLevels ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				OpenDetail (app, Gold);
				var u = UserSettings.Instance;

				// Basic: the supply section only with its scarcity figure (carbon has one, gold none).
				SettingsMenu.setAllDisplayOptions (UserMode.Introductory);
				// setAllDisplayOptions sets every section's level at once. Later steps change
				// single properties to show that each section follows its own level.
				Assert.Equal (new [] { "Fact box", "Uses and properties", "History" }, SectionTitles (app, Gold));
				var facts = Texts (Section (app, "Fact box"));
				Assert.Contains ("Group", facts);
				Assert.DoesNotContain ("Key isotopes", facts);
				Assert.DoesNotContain ("CAS number", facts);
				// Carbon (6) gains the supply section at this level; gold does not.
				Assert.Equal (new [] { "Fact box", "Uses and properties", "History", "Supply risk" }, SectionTitles (app, 6));
				// The texts of all sections are combined, so the scarcity figure is found wherever
				// it appears.
				var supply = Sections (app).SelectMany (Texts).ToList ();
				Assert.Contains ("7.6", supply);
				Assert.DoesNotContain ("Crustal abundance (ppm)", supply);

				SettingsMenu.setAllDisplayOptions (UserMode.Intermediate);
				Assert.Equal (new [] { "Fact box", "Uses and properties", "History", "Atomic data" }, SectionTitles (app, Gold));
				Assert.DoesNotContain ("Electronegativity (Pauling scale)", Texts (Section (app, "Atomic data")));

				SettingsMenu.setAllDisplayOptions (UserMode.Advanced);
				Assert.Equal (8, SectionTitles (app, Gold).Count);
				Assert.Contains ("Electronegativity (Pauling scale)", Texts (Section (app, "Atomic data")));
				Assert.Contains ("Key isotopes", Texts (Section (app, "Fact box")));

				// Each section follows its own level: bonds off leaves the oxidation states.
				u.Bonds = UserMode.Off;
				u.Pressure = UserMode.Intermediate;
				u.Main = UserMode.Off;
				// Bonds and pressure are off or below the level they need, while the oxidation
				// level is left as it was.
				var titles = SectionTitles (app, Gold);
				Assert.DoesNotContain ("Bond enthalpies", titles);
				Assert.DoesNotContain ("Pressure and temperature data", titles);
				Assert.Contains ("Oxidation states and isotopes", titles);
				// With Main off, the name-origin line is gone from every section.
				Assert.DoesNotContain (Sections (app), t => Texts (t).Contains ("Origin of the name:"));
				u.Oxidation = UserMode.Off;
				u.Bonds = UserMode.Advanced;
				titles = SectionTitles (app, Gold);
				Assert.Contains ("Bond enthalpies", titles);
				Assert.DoesNotContain ("Oxidation states and isotopes", titles);

				// No history text: no history section.
				SettingsMenu.setAllDisplayOptions (UserMode.Advanced);
				// Element 113 has no history text, so even at the Advanced level it has no History
				// section.
				Assert.DoesNotContain ("History", SectionTitles (app, 113));
				Settle (app);
			}
		}

		/// <summary>
		/// Glossary underlines in the detail view fall inside their label's text for these elements,
		/// at every level and size, so no section is cut short (the stand-in's SetSpan throws for a
		/// range outside the text, as Android's does).
		/// </summary>
		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void EverySectionIsDrawnWhole (string device)
		{
			using (var app = AppHarness.Start (device)) {
				// Hydrogen opens the explorer; each pass of the loops then switches element with
				// SetElement.
				OpenDetail (app, 1);
				var u = UserSettings.Instance;
				foreach (var level in new [] { UserMode.Introductory, UserMode.Intermediate, UserMode.Advanced })
					foreach (var size in new [] { DetailViewInner.GridSize.Small, DetailViewInner.GridSize.Large })
						foreach (int z in new [] { 1, 6, 8, 11, 26, 79 }) {
							// Every section level is set to the loop's level before the size and
							// element, so each of the 3 × 2 × 6 = 36 combinations is rebuilt.
							u.Main = u.FactBox = u.Uses = u.AtomicData = u.Bonds = u.Supply = u.Oxidation = u.Pressure = u.History = level;
							u.DetailViewSize = size;
							Explorer (app).SetElement (z);
							WaitLoaded (app);
							foreach (var t in Sections (app)) {
								// table is the renderer's private TableLayout. One native row for
								// each content row means no row was dropped while drawing.
								var table = Field<global::Android.Widget.TableLayout> (Native (t), "table");
								Assert.True (table.ChildCount == t.Contents.Rows && t.HeightRequest >= 0, $"{t.Title} of {z} at {level} {size}: {table.ChildCount} of {t.Contents.Rows} rows");
								// NativeTree, not Visible, so underlines are checked in hidden
								// views too; an empty underlined string would mean a span with no
								// text.
								foreach (var v in NativeTree (Native (t)).OfType<ATextView> ())
									Assert.All (Underlined (v), w => Assert.NotEqual ("", w));
							}
						}
				Settle (app);
			}
		}
	}
}
