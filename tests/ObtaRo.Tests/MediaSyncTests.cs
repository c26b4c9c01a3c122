/*
 * UI tests that drive the app through AppHarness on tablet and phone layouts, covering videos, the
 * podcast player, data sync against a local SyncServer, offline behaviour and usage tracking. Each
 * test starts an app, clicks buttons, taps tiles and advances the harness clock with Wait. It then
 * asserts on the shown Xamarin.Forms elements, on native Android views reached through their
 * renderers, and on recorders such as Host.ViewIntents, Host.OpenedUris, MediaPlayer.DataSources
 * and Tracker.Hits. The sync tests share the OBTARO_SYNC_SERVER environment variable, which Serve
 * sets and each of them clears in a finally block, and they read the app's database through Db.
 * Each test checks at least once that AppHarness.Loop.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using ObtaRo.Android;
using Xamarin.Forms;
using Xunit;
using AWidget = Android.Widget;

namespace ObtaRo.Tests
{
	/// <summary>J8 videos, J9 podcast (issue 10); J21 sync, J23 offline, J24 usage tracking (issue 11).</summary>
	[Collection ("App")]
	public class MediaSyncTests
	{
		/// <summary>The shown button with this accessibility label inside the newest shown T.</summary>
		static SelectorButton In<T> (AppHarness app, string a11y) where T : Element =>
			app.Showing<T> ().Last ().Descendants ().OfType<SelectorButton> ().First (b => b.A11y == a11y && AppHarness.Shows (b));

		/// <summary>
		/// Casts the view's Android renderer to dynamic and reads its Control, so any renderer with
		/// a Control property fits; a Control of another type yields null through as.
		/// </summary>
		static T Native<T> (View view) where T : class =>
			((dynamic)Xamarin.Forms.Platform.Android.Platform.GetRenderer (view)).Control as T;

		/// <summary>A tap on the first link of a label, as its renderer's span receives it.</summary>
		static void TapLink (AppHarness app, LabelPlus label)
		{
			// The renderer's TextView holds the label's text as a SpannableStringBuilder, and the
			// span search runs from 0 to the length of FormattedTextHtml.
			var text = (global::Android.Text.SpannableStringBuilder)Native<AWidget.TextView> (label).TextFormatted;
			// Takes the first ClickableSpan found; a label with no link gives an empty array, and
			// the index then throws.
			var span = (global::Android.Text.Style.ClickableSpan)text.GetSpans (0, label.FormattedTextHtml.Length, Java.Lang.Class.FromType (typeof (global::Android.Text.Style.ClickableSpan))) [0];
			// The span is clicked with no view, and Wait lets the app handle the click before the
			// caller asserts.
			span.OnClick (null);
			app.Wait ();
		}

		/// <summary>Ticks the warning's switch ("don't ask again") and continues.</summary>
		static void ContinueWarning (AppHarness app, bool tick)
		{
			// Single throws unless exactly one warning shows and it holds exactly one switch. The
			// switch is set before Continue, so the choice is in place when the warning closes.
			app.Showing<WarningBox> ().Single ().Descendants ().OfType<Switch> ().Single ().IsToggled = tick;
			app.Click (app.ButtonCalled ("Continue"));
		}

		/// <summary>
		/// Runs once per layout. Opens carbon's videos from the preview and then from the detail
		/// view, and checks the warning, the thumbnail, the play intent, the list's link, and which
		/// view back or the cross closes.
		/// </summary>
		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void VideosOpenFromPreviewAndDetailAndPlayOutside (string device)
		{
			using (var app = AppHarness.Start (device)) {
				app.Click (app.ButtonCalled ("Advanced"));
				app.TouchTile (6);
				app.Click (In<ElementPreview> (app, "Video"));
				// The video list stays hidden until the warning is continued.
				Assert.Empty (app.Showing<VideoList> ());
				// The switch is ticked here, which is why the detail view below opens the list
				// with no warning.
				ContinueWarning (app, true);

				var video = app.Showing<Video> ().Single ();
				var layout = Native<AWidget.RelativeLayout> (video);
				// The first child of the native layout is a WebView whose HTML carries the YouTube
				// thumbnail for the video's id.
				Assert.Contains ("img.youtube.com/vi/Carbon00001/hqdefault.jpg", ((global::Android.Webkit.WebView)layout.GetChildAt (0)).Html);
				// Clicking the second child must send exactly one view intent, whose address is
				// youtu.be followed by the id.
				layout.GetChildAt (1).CallOnClick ();
				Assert.Equal ("https://youtu.be/Carbon00001", Host.ViewIntents.Single ().Data.ToString ());
				// The last label in the list that has HTML text holds the link, and tapping it
				// must open exactly one URI.
				TapLink (app, app.Showing<VideoList> ().Single ().Descendants ().OfType<LabelPlus> ().Last (l => l.FormattedTextHtml != null));
				Assert.Equal ("http://www.periodicvideos.com/", Host.OpenedUris.Single ().ToString ());
				app.Back ();
				Assert.Empty (app.Showing<VideoList> ());

				// Detail view: no warning the second time.
				app.TouchTile (6, true);
				app.Click (In<ElementExplorer> (app, "Video"));
				// The id is still carbon's, read straight away because the warning no longer
				// shows.
				Assert.Equal ("Carbon00001", app.Showing<Video> ().Single ().YouTubeID);
				app.Back ();
				Assert.Empty (app.Showing<VideoList> ());
				// Back from a list opened in the detail view closes only the list.
				Assert.Single (app.Showing<ElementExplorer> ());

				// Closed with its cross instead, the list leaves the next back to the detail view.
				app.Click (In<ElementExplorer> (app, "Video"));
				app.Click (In<VideoList> (app, "Close"));
				Assert.Empty (app.Showing<VideoList> ());
				app.Back ();
				// After the cross, a single back closes the detail view itself.
				Assert.Empty (app.Showing<ElementExplorer> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		/// <summary>
		/// Runs once per layout. Plays carbon's podcast from the preview and then from the detail
		/// view, checking elapsed time across pause and resume, and that close or back stops
		/// playback and clears the player.
		/// </summary>
		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void PodcastPlaysPausesAndStopsOnClose (string device)
		{
			using (var app = AppHarness.Start (device)) {
				app.Click (app.ButtonCalled ("Advanced"));
				app.TouchTile (6);
				app.Click (In<ElementPreview> (app, "Podcast"));
				var podcast = app.Showing<Podcast> ().Single ();
				var renderer = (PodcastRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (podcast);
				// The native views are looked up by the numeric ids the renderer gives them. Their
				// roles follow from the variable names and the checks below.
				var time = renderer.FindViewById<AWidget.TextView> (13);
				var bar = renderer.FindViewById<AWidget.SeekBar> (11);
				var playPause = renderer.FindViewById<AWidget.ImageButton> (10);
				// Opening the podcast sets exactly one data source, the podcast's address.
				Assert.Equal (new [] { "https://audio.example/podcasts/carbon.mp3" }, global::Android.Media.MediaPlayer.DataSources);

				app.Wait (2100);
				// Worked example: 2.1 s of play shows 0:02; a 3 s pause adds nothing; 1 s more of
				// play gives 3.1 s, shown as 0:03.
				Assert.Equal ("0:02", time.Text);
				Assert.Equal ("3:00", renderer.FindViewById<AWidget.TextView> (14).Text);
				// The text view with id 14 shows 3:00, and the bar has moved past 0 while the
				// button is enabled.
				Assert.True (bar.Progress > 0 && playPause.Enabled);
				playPause.CallOnClick ();
				app.Wait (3000);
				Assert.Equal ("0:02", time.Text);
				playPause.CallOnClick ();
				app.Wait (1000);
				Assert.Equal ("0:03", time.Text);

				app.Click (In<PodcastList> (app, "Close"));
				Assert.Empty (app.Showing<Podcast> ());
				// After Close the renderer object is still held here, which lets the test check
				// that it neither plays nor keeps content.
				Assert.False (renderer.IsPlaying () || renderer.HasContent ());

				// Detail view: back closes the podcast and leaves the detail view open.
				app.TouchTile (6, true);
				app.Click (In<ElementExplorer> (app, "Podcast"));
				renderer = (PodcastRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (app.Showing<Podcast> ().Single ());
				app.Wait (1000);
				// From the detail view, playback is running one second after opening.
				Assert.True (renderer.IsPlaying ());
				app.Back ();
				Assert.Empty (app.Showing<Podcast> ());
				Assert.False (renderer.HasContent ());
				Assert.Single (app.Showing<ElementExplorer> ());
				// Two sources in all, one for each opening, so reopening sets the source again.
				Assert.Equal (2, global::Android.Media.MediaPlayer.DataSources.Count);
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Fact]
		public void MediaButtonsFollowTheDataAndTheVideoIdIsTheAddressEnd ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				app.Click (app.ButtonCalled ("Advanced"));
				// Helium has no video and no podcast: both preview buttons and the detail podcast are hidden.
				app.TouchTile (2);
				// Only buttons that are shown count, so the Video and Podcast buttons may exist as
				// long as they are hidden.
				Assert.Empty (app.Showing<ElementPreview> ().Single ().Descendants ().OfType<SelectorButton> ().Where (b => AppHarness.Shows (b) && (b.A11y == "Video" || b.A11y == "Podcast")));
				app.TouchTile (2, true);
				Assert.DoesNotContain (app.Showing<ElementExplorer> ().Single ().Descendants ().OfType<SelectorButton> (), b => b.A11y == "Podcast" && AppHarness.Shows (b));
				app.Back ();

				// Videos for Helium: the id is what follows the last "/" of each address.
				AppGeneral.ElementSummaries [2].videos = new List<string> { "https://youtu.be/He_2-x", "https://www.youtube.com/embed/Hel", "NoSlash" };
				// Tile 1 is touched before tile 2, so helium is chosen anew after the change.
				app.TouchTile (1);
				app.TouchTile (2);
				app.Click (In<ElementPreview> (app, "Video"));
				// Continues without ticking the switch.
				ContinueWarning (app, false);
				// One Video appears for each address, in list order.
				Assert.Equal (new [] { "He_2-x", "Hel", "NoSlash" }, app.Showing<Video> ().Select (v => v.YouTubeID));
				// Adding videos does not bring up a podcast button.
				Assert.DoesNotContain (app.Showing<ElementPreview> ().Single ().Descendants ().OfType<SelectorButton> (), b => b.A11y == "Podcast" && AppHarness.Shows (b));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		// Sync (J21): a replacement server on a free loopback port, serving the files a test writes.

		static SyncServer.SyncServer Serve (params string [] pathsAndTexts)
		{
			// Takes pairs of relative path and text. Each file is written under a fresh temporary
			// data directory, and "{server}" becomes the server's address so that JSON can point
			// back to it. With no arguments the directory stays empty, and with an odd count the
			// last path has no text and the index throws.
			var server = new SyncServer.SyncServer (Directory.CreateTempSubdirectory ("obtaro-sync-").FullName);
			for (int i = 0; i < pathsAndTexts.Length; i += 2) {
				string path = Path.Combine (server.DataDir, pathsAndTexts [i]);
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				File.WriteAllText (path, pathsAndTexts [i + 1].Replace ("{server}", server.Address));
			}
			// Serve runs before each sync test starts its app, so the variable is in place at the
			// start; each sync test clears it in finally.
			Environment.SetEnvironmentVariable ("OBTARO_SYNC_SERVER", server.Address);
			return server;
		}

		/// <summary>
		/// Runs a scalar query on the database of the TorratiaData singleton, which belongs to
		/// whichever app is running.
		/// </summary>
		static T Db<T> (string sql) => TorratiaData.Instance ().Connection ().ExecuteScalar<T> (sql);

		/// <summary>Runs the stand-in's clock past the sync timer (5-9 minutes after the start).</summary>
		static void PastSyncTimer (AppHarness app) => app.Wait (9.1 * 60 * 1000);

		/// <summary>
		/// Checks that sync waits for the timer, asks first, stores newer element and bond data
		/// with a thumbnail, records LastSync, and makes no request once it is switched off.
		/// </summary>
		[Fact]
		public void SyncAsksFirstThenWritesNewerDataAndThumbnailsAndNothingWhenOff ()
		{
			try {
				using (var server = Serve ("element5/1.json", "{\"uses\": \"Old uses\"}",
					"element5/2.json", "{\"uses\": \"New uses\", \"image_usage_url\": \"{server}/element5_image_usage_url_2_1_f.jpg\"}",
					"bonds/2.json", "[{\"element1\": \"1\", \"element2\": \"8\", \"bond\": \"H–O\", \"e_x_y\": 459, \"e_x_y_pres\": \"459\", \"compound_used\": \"water\"}]",
					"element5_image_usage_url_2_1_m.jpg", "thumbnail")) {
					string home;
					using (var app = AppHarness.Start ("tablet")) {
						home = app.Home;
						app.Click (app.ButtonCalled ("Advanced"));
						app.Wait (4.9 * 60 * 1000);
						// At 4.9 minutes the timer has not fired yet.
						Assert.Empty (app.Showing<WarningBox> ());
						var before = DateTime.Now;
						PastSyncTimer (app);
						Assert.Contains (app.Showing<LabelPlus> (), l => l.Text == "Data updates");
						// The "Data updates" prompt shows before any request reaches the server.
						Assert.Empty (server.Requests);
						app.Click (app.ButtonCalled ("Continue"));

						string thumb = Path.Combine (app.FilesDir, "element5_image_usage_url_m.jpg");
						// The served name element5_image_usage_url_2_1_m.jpg is saved as
						// element5_image_usage_url_m.jpg, and 9 bytes is the length of
						// "thumbnail". bonds reaching version 2 marks the end of the data writes.
						Assert.True (app.WaitUntil (() => File.Exists (thumb) && new FileInfo (thumb).Length == 9 && Db<int> ("SELECT __version FROM bonds") == 2));
						// element5 lands on atomic number 6, so an element file's number is one
						// below the atomic number.
						Assert.Equal ("New uses", Db<string> ("SELECT uses FROM elements WHERE atomic_number = 6"));
						Assert.Equal (2, Db<int> ("SELECT __version FROM elements WHERE atomic_number = 6"));
						Assert.Contains ("\"compound_used\":\"water\"", Db<string> ("SELECT body FROM bonds"));
						Assert.True (app.WaitUntil (() => UserSettings.Instance.LastSync > before));

						// Sync off in the settings: the next run fetches nothing.
						app.Click (app.ButtonCalled ("Settings"));
						// The first switch in the settings is sync. Its new value is saved, and
						// the second start reads it back through the same home.
						app.Showing<SettingsMenu> ().Single ().Descendants ().OfType<Switch> ().First ().IsToggled = false;
						Assert.Empty (AppHarness.Loop.Errors);
					}
					// Cleared so that only requests from the second run count.
					server.Requests.Clear ();
					using (var app = AppHarness.Start ("tablet", home)) {
						PastSyncTimer (app);
						// Two more seconds past the timer rule out a late start.
						app.Wait (2000);
						Assert.Empty (app.Showing<WarningBox> ());
						Assert.Empty (server.Requests);
					}
				}
			} finally {
				Environment.SetEnvironmentVariable ("OBTARO_SYNC_SERVER", null);
			}
		}

		/// <summary>
		/// One run against a server offering mixed versions. It checks which deltas are requested
		/// and how fields are stored.
		/// </summary>
		[Fact]
		public void SyncFetchesOnlyNewerKnownEntriesAndStoresGroupNullAndImageFields ()
		{
			try {
				using (var server = Serve ("element0/1.json", "{\"uses\": \"Same\"}",
					"element7/1.json", "{\"group\": \"16\", \"uses\": \"Old\", \"history\": \"Kept\"}",
					"element7/3.json", "{\"group\": \"15\", \"uses\": null, \"history\": \"Kept\", \"image_state_url\": \"{server}/element7_image_state_url_3_1_f.jpg\"}",
					"element7_image_state_url_3_1_m.jpg", "new",
					"element130/2.json", "{\"name\": \"Unknown\"}",
					"element5/2.json", "{\"image_usage_url\": \"{server}/element5_image_usage_url_2_1_f.jpg\"}",
					"s3file/9.json", "{}",
					"news/1.json", "{}",
					"headings/1.json", "{}"))
				using (var app = AppHarness.Start ("tablet")) {
					app.Click (app.ButtonCalled ("Advanced"));
					// Oxygen's history is read before the sync, so the test can show that an
					// unchanged value is kept.
					string history = Db<string> ("SELECT history FROM elements WHERE atomic_number = 8");
					string carbonThumb = Path.Combine (app.FilesDir, "element5_image_usage_url_m.jpg");
					// A local carbon thumbnail is written first. The server has no _m file for
					// carbon's new version, so this one should survive.
					File.WriteAllText (carbonThumb, "old");
					var before = DateTime.Now;
					PastSyncTimer (app);
					app.Click (app.ButtonCalled ("Continue"));
					// An item the app has no table for ("news") ends the sync, which still records it.
					Assert.True (app.WaitUntil (() => UserSettings.Instance.LastSync > before, 20));
					string thumb = Path.Combine (app.FilesDir, "element7_image_state_url_m.jpg");
					// 3 bytes is the length of the served text "new".
					Assert.Equal (3, new FileInfo (thumb).Length);
					// A thumbnail the server lacks leaves the one the app has.
					Assert.Equal ("old", File.ReadAllText (carbonThumb));

					// Equal versions (element0, headings) and s3file are not fetched; an element the app lacks is, from 0.
					Assert.Equal (new [] { "/", "/data/element130/deltas/0/2", "/data/element5/deltas/1/2", "/element5_image_usage_url_2_1_m.jpg",
						"/data/element7/deltas/1/3", "/element7_image_state_url_3_1_m.jpg" }, server.Requests);
					// element130 is requested, yet nothing above atomic number 118 is stored.
					Assert.Equal (0, Db<int> ("SELECT COUNT(*) FROM elements WHERE atomic_number > 118"));
					// The JSON key "group" is stored in group_num.
					Assert.Equal ("15", Db<string> ("SELECT group_num FROM elements WHERE atomic_number = 8"));
					// A null "uses" clears the column rather than leaving the old value.
					Assert.Null (Db<string> ("SELECT uses FROM elements WHERE atomic_number = 8"));
					Assert.Equal (history, Db<string> ("SELECT history FROM elements WHERE atomic_number = 8"));
					// The column keeps the _f address from the JSON, while the file fetched was
					// the _m one.
					Assert.Equal (server.Address + "/element7_image_state_url_3_1_f.jpg", Db<string> ("SELECT image_state_url FROM elements WHERE atomic_number = 8"));
					Assert.Equal (3, Db<int> ("SELECT __version FROM elements WHERE atomic_number = 8"));
					// Hydrogen (element0) stays at version 1, as the server offered nothing newer.
					Assert.Equal (1, Db<int> ("SELECT __version FROM elements WHERE atomic_number = 1"));
					Assert.Empty (AppHarness.Loop.Errors);
				}
			} finally {
				Environment.SetEnvironmentVariable ("OBTARO_SYNC_SERVER", null);
			}
		}

		[Fact]
		public void SyncWithTheServerDownChangesNothing ()
		{
			try {
				string address;
				// The server is disposed right away and only its address is kept, so the app that
				// follows finds no server there.
				using (var server = Serve ())
					address = server.Address;
				Environment.SetEnvironmentVariable ("OBTARO_SYNC_SERVER", address);
				using (var app = AppHarness.Start ("phone")) {
					app.Click (app.ButtonCalled ("Advanced"));
					var before = DateTime.Now;
					PastSyncTimer (app);
					app.Click (app.ButtonCalled ("Continue"));
					// LastSync still advances when the server cannot be reached.
					Assert.True (app.WaitUntil (() => UserSettings.Instance.LastSync > before));
					// All 118 elements stay at version 1.
					Assert.Equal (118, Db<int> ("SELECT COUNT(*) FROM elements WHERE __version = 1"));
					app.TouchTile (6);
					// Carbon's name still shows in the preview.
					Assert.Contains (app.Showing<LabelPlus> (), l => l.FormattedTextHtml == "Carbon");
					Assert.Empty (AppHarness.Loop.Errors);
				}
			} finally {
				Environment.SetEnvironmentVariable ("OBTARO_SYNC_SERVER", null);
			}
		}

		/// <summary>The native text views the detail view's tables hold.</summary>
		static IEnumerable<AWidget.TextView> TableTexts (AppHarness app)
		{
			// Walks the native view tree depth-first, yielding each view before its children.
			IEnumerable<global::Android.Views.View> All (global::Android.Views.View v) =>
				new [] { v }.Concat (v is global::Android.Views.ViewGroup g ? Enumerable.Range (0, g.ChildCount).SelectMany (i => All (g.GetChildAt (i))) : Enumerable.Empty<global::Android.Views.View> ());
			// Each CustomTable's renderer is itself the root Android view that is walked.
			return app.Showing<CustomTable> ().SelectMany (t => All ((global::Android.Views.View)Xamarin.Forms.Platform.Android.Platform.GetRenderer (t))).OfType<AWidget.TextView> ();
		}

		/// <summary>Carbon's ChemSpider id in the fact box, once the detail view has drawn it.</summary>
		static AWidget.TextView ChemSpider (AppHarness app)
		{
			// WaitUntil's result is ignored. If the id never appears, Single throws on the next
			// line.
			app.WaitUntil (() => TableTexts (app).Any (t => t.Text.StartsWith ("5462310")));
			return TableTexts (app).Single (t => t.Text.StartsWith ("5462310"));
		}

		[Fact]
		public void OfflineDisablesMediaPicturesAndChemSpiderUntilTheNetworkReturns ()
		{
			using (var app = AppHarness.Start ("tablet")) {
				app.Click (app.ButtonCalled ("Advanced"));
				app.TouchTile (6);
				// The Wait of 1.1 s gives the app time to react before the buttons are checked.
				Host.Online = false;
				app.Wait (1100);
				var preview = app.Showing<ElementPreview> ().Single ();
				Assert.All (new [] { "Video", "Podcast" }, a => Assert.False (In<ElementPreview> (app, a).IsEnabled));
				// Offline, tapping the preview picture shows no warning; the same tap online at
				// the end shows one.
				app.Tap (preview.Descendants ().OfType<Image> ().First (AppHarness.Shows));
				Assert.Empty (app.Showing<WarningBox> ());

				app.TouchTile (6, true);
				Assert.All (new [] { "Video", "Podcast" }, a => Assert.False (In<ElementExplorer> (app, a).IsEnabled));
				var chemSpider = ChemSpider (app);
				Assert.Equal ("5462310", chemSpider.Text);
				// The id's text still shows offline, but clicking it opens nothing.
				chemSpider.CallOnClick ();
				Assert.Empty (Host.OpenedUris);

				Host.Online = true;
				app.Wait (1100);
				Assert.All (new [] { "Video", "Podcast" }, a => Assert.True (In<ElementExplorer> (app, a).IsEnabled));
				app.Back ();
				Assert.All (new [] { "Video", "Podcast" }, a => Assert.True (In<ElementPreview> (app, a).IsEnabled));
				app.TouchTile (6, true);
				ChemSpider (app).CallOnClick ();
				// Online, the address is built from the id 5462310.
				Assert.Equal ("https://www.chemspider.com/Chemical-Structure.5462310.html", Host.OpenedUris.Single ().ToString ());
				app.Back ();
				// The preview captured before opening the detail view is still the one shown after
				// back.
				app.Tap (preview.Descendants ().OfType<Image> ().First (AppHarness.Shows));
				Assert.Single (app.Showing<WarningBox> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

		[Fact]
		public void UsageTrackingSendsPagesAndEventsOnlyWhileSwitchedOn ()
		{
			// Hits is a shared static list. It is cleared after startup, so only the taps that
			// follow count.
			var hits = global::Android.Gms.Analytics.Tracker.Hits;
			using (var app = AppHarness.Start ("phone")) {
				app.Click (app.ButtonCalled ("Advanced"));
				hits.Clear ();
				app.TouchTile (6);
				app.TouchTile (6, true);
				Assert.Contains (hits, h => h ["&t"] == "event" && h ["&ea"] == "Element Carbon");
				// The screen name ends with a space after the element name.
				Assert.Contains (hits, h => h ["&t"] == "screenview" && h ["&cd"] == "Detail View Carbon ");
				app.Back ();

				app.Click (app.ButtonCalled ("Settings"));
				// The last switch in the settings turns usage tracking off. After that, opening
				// another element's preview and detail view records no hit.
				app.Showing<SettingsMenu> ().Single ().Descendants ().OfType<Switch> ().Last ().IsToggled = false;
				app.Back ();
				hits.Clear ();
				app.TouchTile (8);
				app.TouchTile (8, true);
				app.Back ();
				Assert.Empty (hits);
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}
	}
}
