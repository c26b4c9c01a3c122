/*
 * Checks the shared library's translation lookup, temperature conversions and resized image URLs
 * without starting the app. The `i18n` tests clear its private static instance and initialised
 * flag by reflection, both before they run and afterwards, so no translation state carries from
 * one test to the next. Test parallelisation is disabled for the assembly, so the static `i18n`
 * state and the current UI culture are never changed by two tests at once. `TableHelper` serves
 * translation tables from an in-memory dictionary keyed by path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GC_XamarinLib;
using ObtaRo;
using SolteLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObtaRo.Tests
{
	/// <summary>Rules of the shared library that run without the Android head.</summary>
	public class SharedRulesTests
	{
		class TableHelper : Ii18nHelper
		{
			public Dictionary<string, string> Files = new Dictionary<string, string>();
			public string BaseName { get; set; } = "assets";
			/// <summary>
			/// `FileExists` reports only paths added to `Files`, and `GetFile` throws
			/// `KeyNotFoundException` for any other path.
			/// </summary>
			public bool FileExists(string file) => Files.ContainsKey(file);
			public string GetFile(string file) => Files[file];
		}

		static void ResetI18n()
		{
			// If either private field is renamed, `GetField` returns null and this line throws
			// `NullReferenceException`.
			typeof(i18n).GetField("isInitialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			typeof(i18n).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		[Fact]
		public void I18nWalksDottedKeysAndFallsBackToTheDefaultTable()
		{
			ResetI18n();
			var culture = System.Globalization.CultureInfo.CurrentUICulture;
			try
			{
				// Only an enGB table is supplied, so under a French UI culture the lookups below
				// depend on the enGB default passed to `Initialise`.
				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("fr-FR");
				// Before `Initialise`, `Translate` returns the key unchanged.
				Assert.Equal("menus.filters", i18n.Translate("menus.filters"));
				var helper = new TableHelper();
				// The key is `BaseName`, then prefix "lang_", culture "enGB" and ".json", which is
				// the path this `Initialise` call reads.
				helper.Files[System.IO.Path.Combine("assets", "lang_enGB.json")] =
					"{\"menus\":{\"settings\":{\"celsius\":\"Celsius\"}},\"warn\":{\"network_body\":\"Needs {0}\"},\"plain\":\"x\"}";
				i18n.Initialise(helper, "lang_", i18n.Format.JSON, "enGB");

				Assert.Equal("Celsius", i18n.Translate("menus.settings.celsius"));
				Assert.Equal("Needs the network", i18n.TranslateParams("warn.network_body", "the network"));
				// A missing leaf under an existing parent gives null, while the top-level string
				// and the path with an absent first segment below both give "MISSING: " plus the
				// key.
				Assert.Null(i18n.Translate("menus.settings.kelvin"));
				Assert.Equal("MISSING: plain", i18n.Translate("plain"));
				Assert.Equal("MISSING: nothing.here", i18n.Translate("nothing.here"));
			}
			finally
			{
				// The culture is restored and `i18n` reset so that later tests start
				// uninitialised.
				System.Globalization.CultureInfo.CurrentUICulture = culture;
				ResetI18n();
			}
		}

		[Fact]
		public void I18nWithNoTableThrowsAndStaysUninitialised()
		{
			ResetI18n();
			// With an empty table set, `Initialise` throws and `Translate` keeps returning keys as
			// they are.
			Assert.Throws<Exception>(() => i18n.Initialise(new TableHelper()));
			Assert.Equal("menus.filters", i18n.Translate("menus.filters"));
		}

		[Fact]
		public void TemperaturesConvertAndClampAtAbsoluteZero()
		{
			Assert.Equal(293.15, AppGeneral.CelsiusToKelvin(20), 6);
			// -300 °C lies below absolute zero, so the result clamps to 0 K, and a negative kelvin
			// value likewise gives -273.15 °C.
			Assert.Equal(0, AppGeneral.CelsiusToKelvin(-300));
			Assert.Equal(212, AppGeneral.KelvinToFahrenheit(373.15), 6);
			Assert.Equal(273.15, AppGeneral.FahrenheitToKelvin(32), 6);
			Assert.Equal(-273.15, AppGeneral.KelvinToCelsius(-5));
			// The sign is an en dash, not a hyphen-minus.
			Assert.Equal("–40", AppGeneral.negativeNumber(-40));
		}

		[Fact]
		public void ResizedImageUrlSwapsTheSizeTag()
		{
			string url = "https://images.example/e/element25_image_state_url_3_1_f.jpg";
			// The "_f" size tag becomes "_1K" for Small and "_2K" for Medium.
			Assert.Equal("https://images.example/e/element25_image_state_url_3_1_1K.jpg", AppGeneral.ResizedImageURL(url, AppGeneral.ImageSize.Small));
			Assert.Equal("https://images.example/e/element25_image_state_url_3_1_2K.jpg", AppGeneral.ResizedImageURL(url, AppGeneral.ImageSize.Medium));
			// A whitespace-only URL gives null, and this call uses the default size.
			Assert.Null(AppGeneral.ResizedImageURL(" "));
		}
	}
}
