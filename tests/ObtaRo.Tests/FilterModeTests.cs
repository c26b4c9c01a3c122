/*
 * Runs the table's modes through the started app: classification and period filters, trends that
 * fill tiles by value, the temperature and year sliders with their + and − steps, and clear all
 * and home. Choose reaches a button by text or accessibility label and opens the Filters menu
 * first when the button is not on screen, as on the phone. Info and Preview join their label texts
 * with " | " so that one StartsWith can check a heading and its body. The last two facts test
 * visibility rules, trend maxima, state boundaries and slider units directly on the app's shared
 * summaries and settings.
 */
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xunit;

namespace ObtaRo.Tests
{
	/// <summary>J11-J16: filters, trends, temperature, discovery history, slider + and −, clear all and home; then the rules they rest on.</summary>
	[Collection ("App")]
	public class FilterModeTests
	{
		/// <summary>
		/// The background of a symbol label that a filter has darkened.
		/// </summary>
		static readonly Color Off = Color.FromHex ("222222");

		/// <summary>Clicks the button with this text or label; on the phone the Filters menu is opened first.</summary>
		static void Choose (AppHarness app, string text)
		{
			// If a matching button is already showing, the menu is not opened.
			if (!app.Showing<SelectorButton> (b => b.Text == text || b.A11y == text).Any ())
				app.Click (app.ButtonCalled ("Filters"));
			app.Click (app.ButtonCalled (text));
			// A fixed 1000 on the harness clock after each choice, so the table can update.
			app.Wait (1000);
		}

		static ElementWidget Tile (AppHarness app, int z) => app.Elements.OfType<ElementWidget> ().Single (w => w.AtomicNumber == z);

		/// <summary>
		/// The symbol label is the tile's first LabelPlus.
		/// </summary>
		static Color Symbol (AppHarness app, int z) => Tile (app, z).Children.OfType<LabelPlus> ().First ().BackgroundColor;

		/// <summary>The share of the tile's height that the trend fill covers.</summary>
		static double Fill (AppHarness app, int z) => Tile (app, z).Children.OfType<AbsoluteLayout> ().Single ().Height / Tile (app, z).Height;

		/// <summary>The texts of the info panel shown in place of the element preview.</summary>
		static string Info (AppHarness app) => string.Join (" | ", app.Showing<HomePageInfoWidgetBase> ().Single ().Children.OfType<LabelPlus> ()
			.Where (AppHarness.Shows).Select (l => l.FormattedTextHtml ?? l.Text));

		/// <summary>
		/// The same joining as Info, over the element preview; the HTML text is used where it is
		/// set.
		/// </summary>
		static string Preview (AppHarness app) => string.Join (" | ", app.Showing<ElementPreview> ().Single ().Descendants ().OfType<LabelPlus> ()
			.Where (AppHarness.Shows).Select (l => l.FormattedTextHtml ?? l.Text));

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J11_ClassificationAndPeriodFiltersDarkenTheOthersAndShowTheHeading (string device)
		{
			using (var app = AppHarness.Start (device)) {
				// Non-metals darkens sodium (11) but leaves carbon (6) lit.
				Choose (app, "Non-metals");
				Assert.Equal (Off, Symbol (app, 11));
				Assert.NotEqual (Off, Symbol (app, 6));
				Assert.StartsWith ("Non-metals | The non-metals are on the right", Info (app));

				Choose (app, "Lanthanides");
				Assert.Equal (Off, Symbol (app, 6));
				Assert.NotEqual (Off, Symbol (app, 58));
				Assert.StartsWith ("The lanthanides | Cerium to lutetium", Info (app));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J12_ATrendFillsTilesByValueOverTheMaximum (string device)
		{
			using (var app = AppHarness.Start (device)) {
				Choose (app, "Density");
				// Osmium (76) is the densest, so its fill is the whole tile. Iron fills 7.874 /
				// 22.59 ≈ 0.35 of its tile, checked to two decimals.
				Assert.Equal (1, Fill (app, 76), 2);
				Assert.Equal (7.874 / 22.59, Fill (app, 26), 2);
				Assert.StartsWith ("Density | Density is the mass", Info (app));

				app.TouchTile (26);
				Assert.Contains ("7.874 g cm<sup>-3</sup>", Preview (app));

				if (device == "tablet") {
					// On the tablet the second button of the trends panel steps to the next trend,
					// atomic radius.
					var arrowDown = app.Showing<Trends> ().Single ().Children.OfType<SelectorButton> ().ElementAt (1);
					app.Click (arrowDown);
					Assert.StartsWith ("Atomic radius | ", Info (app));
				}
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet", TemperatureMode.F, "–460°F", "68°F")]
		[InlineData ("phone", TemperatureMode.C, "–273°C", "20°C")]
		public void J13_TemperatureShowsStatesOfMatterWithTheSliderInTheChosenUnit (string device, TemperatureMode unit, string lowest, string room)
		{
			using (var app = AppHarness.Start (device)) {
				// The unit is set before the mode, so the slider shows it from the start: the
				// lowest end reads –460°F or –273°C.
				UserSettings.Instance.TempMode = unit;
				Choose (app, "Temperature");
				var slider = app.Showing<SliderControl> ().Single ();
				Assert.Contains (slider.Children.OfType<LabelPlus> (), l => l.Text == lowest && AppHarness.Shows (l));
				Assert.Contains (room, Info (app));
				// The starting temperature reads 293 K, which is 20°C or 68°F.
				Assert.Contains ("293K", Info (app));
				// At the start, hydrogen is gas, bromine (35) liquid, iron solid and element 104
				// unknown.
				Assert.Equal (ElementWidget.ColourMatterStateGas, Tile (app, 1).BackgroundColor);
				Assert.Equal (ElementWidget.ColourMatterStateLiquid, Tile (app, 35).BackgroundColor);
				Assert.Equal (ElementWidget.ColourMatterStateSolid, Tile (app, 26).BackgroundColor);
				Assert.Equal (ElementWidget.ColourMatterStateUnknown, Tile (app, 104).BackgroundColor);

				// Dragged to 400 K: bromine boils, mercury stays liquid.
				slider.Slider.Value = 400;
				app.Wait ();
				// At 400 K bromine has boiled while mercury (80) is still liquid.
				Assert.Equal (ElementWidget.ColourMatterStateGas, Tile (app, 35).BackgroundColor);
				Assert.Equal (ElementWidget.ColourMatterStateLiquid, Tile (app, 80).BackgroundColor);
				Assert.Contains ("400K", Info (app));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Fact]
		public void J14_HistoryMarksTheElementsDiscoveredByTheYear ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				Choose (app, "History");
				// At 1800, hydrogen is marked as discovered and bromine (35) is not.
				app.Showing<SliderControl> ().Single ().Slider.Value = 1800;
				app.Wait ();
				Assert.Equal (ElementWidget.ColourHistoryStateOn, Tile (app, 1).BackgroundColor);
				Assert.Equal (ElementWidget.ColourHistoryStateOff, Tile (app, 35).BackgroundColor);
				Assert.Contains ("AD 1800", Info (app));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J15_PlusAndMinusStepTheSlider (string device)
		{
			using (var app = AppHarness.Start (device)) {
				Choose (app, "Temperature");
				// From 20°C each press moves one degree. WaitUntil polls until the info text
				// follows.
				app.Click (app.ButtonCalled ("+"));
				Assert.True (app.WaitUntil (() => Info (app).Contains ("21°C")), Info (app));
				app.Click (app.ButtonCalled ("−"));
				Assert.True (app.WaitUntil (() => Info (app).Contains ("20°C")), Info (app));
				app.Click (app.ButtonCalled ("−"));
				Assert.True (app.WaitUntil (() => Info (app).Contains ("19°C")), Info (app));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void J16_ClearAllAndHomeResetFiltersModeAndTrend (string device)
		{
			using (var app = AppHarness.Start (device)) {
				// Iron's symbol colour before any filter or mode, used as the reference after
				// reset.
				var ironColour = Symbol (app, 26);
				Choose (app, "Density");
				Choose (app, "Period 2");
				app.Click (app.ButtonCalled ("Clear all"));
				app.Wait (1000);
				Assert.Equal (ironColour, Symbol (app, 26));
				// Clearing the trend brings the fill back to zero.
				Assert.Equal (0, Fill (app, 26));
				Assert.Empty (app.Showing<HomePageInfoWidgetBase> ());
				// Clear all also hides its own button.
				Assert.Empty (app.Showing<SelectorButton> (b => b.Text == "Clear all"));

				Choose (app, "History");
				app.Click (app.ButtonCalled ("Home"));
				Assert.Equal (ironColour, Symbol (app, 26));
				// Home leaves the tile without any mode background.
				Assert.Equal (Color.Transparent, Tile (app, 26).BackgroundColor);
				Assert.Empty (app.Showing<HomePageInfoWidgetBase> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		/// <summary>
		/// A filter with only its mode and setting set; every other property keeps its default.
		/// </summary>
		static Filters Filter (Filters.Mode mode, object setting) => new Filters { CurrentMode = mode, Setting = setting };

		[Fact]
		public void FiltersLimitTheTrendMaximumAndTheVisibleElements ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				// The filter's SQL picks the maximum among the chosen elements: each one here is
				// below osmium, the densest of all.
				Choose (app, "Density");
				// Each pair is a filter and the densest element it keeps; with Period 2 alone,
				// boron (5) gets 100 percent.
				foreach (var (button, densest) in new[] { ("Period 2", 5), ("Lanthanides", 71), ("Group 1", 55), ("Block s", 88), ("Non-metals", 51) }) {
					Choose (app, button);
					Assert.True (Tile (app, densest).GetElement ().TrendPercent == 100, button);
				}
				// Carbon among the non-metals, the last filter chosen: 2.2 / 6.685 × 100 ≈ 32.9,
				// checked to one decimal.
				Assert.Equal (2.2 / 6.685 * 100, Tile (app, 6).GetElement ().TrendPercent, 1);

				var s = AppGeneral.ElementSummaries;
				Assert.True (s[26].visibleWithFilters (new Filters ()));
				Assert.True (s[11].visibleWithFilters (Filter (Filters.Mode.Group, 1)));
				Assert.False (s[12].visibleWithFilters (Filter (Filters.Mode.Group, 1)));
				// Group 19 includes lutetium (71) but not lanthanum (57).
				Assert.True (s[71].visibleWithFilters (Filter (Filters.Mode.Group, 19)));
				Assert.False (s[57].visibleWithFilters (Filter (Filters.Mode.Group, 19)));
				Assert.True (s[11].visibleWithFilters (Filter (Filters.Mode.Period, Classification.Period.Period3)));
				Assert.False (s[19].visibleWithFilters (Filter (Filters.Mode.Period, Classification.Period.Period3)));
				Assert.True (s[26].visibleWithFilters (Filter (Filters.Mode.Block, Blocks.Block.d)));
				Assert.False (s[6].visibleWithFilters (Filter (Filters.Mode.Block, Blocks.Block.d)));
				// Metalloids and elements 113-118 pass both the metal and the non-metal filter.
				foreach (var z in new[] { 14, 113, 118 }) {
					Assert.True (s[z].visibleWithFilters (Filter (Filters.Mode.Classification, Classification.Metal.Metal)));
					Assert.True (s[z].visibleWithFilters (Filter (Filters.Mode.Classification, Classification.Metal.NonMetal)));
				}
				Assert.False (s[6].visibleWithFilters (Filter (Filters.Mode.Classification, Classification.Metal.Metal)));
				Assert.False (s[26].visibleWithFilters (Filter (Filters.Mode.Classification, Classification.Metal.NonMetal)));
			}
		}

		[Fact]
		public void StatesOfMatterHistoryAndTheSliderUnits ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				var s = AppGeneral.ElementSummaries;
				var settings = SettingsController.Instance ();
				// Sets the shared settings' temperature, runs Update in temperature mode and reads
				// the state, so each call changes the app's own summaries and settings.
				Func<int, double, ElementSummary.State> state = (z, kelvin) => {
					settings.Temperature = (float)kelvin;
					s[z].Update (new Filters (), Mode.Temperature, new Trend ());
					return s[z].MatterState;
				};
				// At the melting and the boiling point an element is liquid.
				Assert.Equal (ElementSummary.State.Solid, state (35, s[35].melting_k - 1));
				// The bounds are inclusive: bromine is liquid at melting_k and at boiling_k, and
				// solid or gas one kelvin outside them.
				Assert.Equal (ElementSummary.State.Liquid, state (35, s[35].melting_k));
				Assert.Equal (ElementSummary.State.Liquid, state (35, s[35].boiling_k));
				Assert.Equal (ElementSummary.State.Gas, state (35, s[35].boiling_k + 1));
				Assert.Equal (ElementSummary.State.Liquid, state (2, 0.5));
				Assert.Equal (ElementSummary.State.Liquid, state (95, 2000));
				Assert.Equal (ElementSummary.State.Gas, state (95, 3000));
				Assert.Equal (ElementSummary.State.Unknown, state (104, 300));
				// Berkelium has a melting point only: solid below it, unknown above.
				Assert.Equal (ElementSummary.State.Solid, state (97, 1000));
				Assert.Equal (ElementSummary.State.Unknown, state (97, 1300));

				// With no discovery date an element below 112 is known in any year, one from 112 on is not.
				Func<int, float, ElementSummary.History> known = (z, year) => {
					settings.Year = year;
					s[z].Update (new Filters (), Mode.History, new Trend ());
					return s[z].HistoryState;
				};
				// Carbon counts as known even in year 0; hydrogen is off in 1765 and on in 1766.
				Assert.Equal (ElementSummary.History.On, known (6, 0));
				Assert.Equal (ElementSummary.History.Off, known (1, 1765));
				Assert.Equal (ElementSummary.History.On, known (1, 1766));
				// Element 118 is given date 0, so it stays off even in a recent year, being 112 or
				// above.
				s[118].discovery_date = 0;
				Assert.Equal (ElementSummary.History.Off, known (118, 2024));

				// The slider holds kelvin and steps in the chosen unit; values outside 0-6000 K are ignored.
				Choose (app, "Temperature");
				UserSettings.Instance.TempMode = TemperatureMode.F;
				// 212°F becomes (212 − 32) × 5/9 + 273.15 = 373.15 K, and the slider still reads
				// 212 in °F.
				settings.SetSliderValue (212);
				Assert.Equal (373.15, settings.Temperature, 2);
				Assert.Equal (212, settings.SliderValue, 2);
				UserSettings.Instance.TempMode = TemperatureMode.C;
				// −40°C becomes 233.15 K.
				settings.SetSliderValue (-40);
				Assert.Equal (233.15, settings.Temperature, 2);
				UserSettings.Instance.TempMode = TemperatureMode.K;
				// 6001 K is out of range, so the temperature stays at 233.15.
				settings.SetSliderValue (6001);
				Assert.Equal (233.15, settings.Temperature, 2);
				// In history mode the value is a year, whatever the unit.
				Choose (app, "History");
				UserSettings.Instance.TempMode = TemperatureMode.F;
				// In history mode the value is taken as a year, not converted from °F.
				settings.SetSliderValue (1800);
				Assert.Equal (1800, settings.Year);
				Assert.Equal (1800, settings.SliderValue);
			}
		}
	}
}
