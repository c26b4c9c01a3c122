using System;
using System.Collections.Generic;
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

		static T Native<T> (View view) where T : class =>
			((dynamic)Xamarin.Forms.Platform.Android.Platform.GetRenderer (view)).Control as T;

		/// <summary>A tap on the first link of a label, as its renderer's span receives it.</summary>
		static void TapLink (AppHarness app, LabelPlus label)
		{
			var text = (global::Android.Text.SpannableStringBuilder)Native<AWidget.TextView> (label).TextFormatted;
			var span = (global::Android.Text.Style.ClickableSpan)text.GetSpans (0, label.FormattedTextHtml.Length, Java.Lang.Class.FromType (typeof (global::Android.Text.Style.ClickableSpan))) [0];
			span.OnClick (null);
			app.Wait ();
		}

		/// <summary>Ticks the warning's switch ("don't ask again") and continues.</summary>
		static void ContinueWarning (AppHarness app, bool tick)
		{
			app.Showing<WarningBox> ().Single ().Descendants ().OfType<Switch> ().Single ().IsToggled = tick;
			app.Click (app.ButtonCalled ("Continue"));
		}

		[Theory]
		[InlineData ("tablet")]
		[InlineData ("phone")]
		public void VideosOpenFromPreviewAndDetailAndPlayOutside (string device)
		{
			using (var app = AppHarness.Start (device)) {
				app.Click (app.ButtonCalled ("Advanced"));
				app.TouchTile (6);
				app.Click (In<ElementPreview> (app, "Video"));
				Assert.Empty (app.Showing<VideoList> ());
				ContinueWarning (app, true);

				var video = app.Showing<Video> ().Single ();
				var layout = Native<AWidget.RelativeLayout> (video);
				Assert.Contains ("img.youtube.com/vi/Carbon00001/hqdefault.jpg", ((global::Android.Webkit.WebView)layout.GetChildAt (0)).Html);
				layout.GetChildAt (1).CallOnClick ();
				Assert.Equal ("https://youtu.be/Carbon00001", Host.ViewIntents.Single ().Data.ToString ());
				TapLink (app, app.Showing<VideoList> ().Single ().Descendants ().OfType<LabelPlus> ().Last (l => l.FormattedTextHtml != null));
				Assert.Equal ("http://www.periodicvideos.com/", Host.OpenedUris.Single ().ToString ());
				app.Back ();
				Assert.Empty (app.Showing<VideoList> ());

				// Detail view: no warning the second time.
				app.TouchTile (6, true);
				app.Click (In<ElementExplorer> (app, "Video"));
				Assert.Equal ("Carbon00001", app.Showing<Video> ().Single ().YouTubeID);
				app.Back ();
				Assert.Empty (app.Showing<VideoList> ());
				Assert.Single (app.Showing<ElementExplorer> ());
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}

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
				var time = renderer.FindViewById<AWidget.TextView> (13);
				var bar = renderer.FindViewById<AWidget.SeekBar> (11);
				var playPause = renderer.FindViewById<AWidget.ImageButton> (10);
				Assert.Equal (new [] { "https://audio.example/podcasts/carbon.mp3" }, global::Android.Media.MediaPlayer.DataSources);

				app.Wait (2100);
				Assert.Equal ("0:02", time.Text);
				Assert.Equal ("3:00", renderer.FindViewById<AWidget.TextView> (14).Text);
				Assert.True (bar.Progress > 0 && playPause.Enabled);
				playPause.CallOnClick ();
				app.Wait (3000);
				Assert.Equal ("0:02", time.Text);
				playPause.CallOnClick ();
				app.Wait (1000);
				Assert.Equal ("0:03", time.Text);

				app.Click (In<PodcastList> (app, "Close"));
				Assert.Empty (app.Showing<Podcast> ());
				Assert.False (renderer.IsPlaying () || renderer.HasContent ());

				// Detail view: back closes the podcast and leaves the detail view open.
				app.TouchTile (6, true);
				app.Click (In<ElementExplorer> (app, "Podcast"));
				renderer = (PodcastRenderer)Xamarin.Forms.Platform.Android.Platform.GetRenderer (app.Showing<Podcast> ().Single ());
				app.Wait (1000);
				Assert.True (renderer.IsPlaying ());
				app.Back ();
				Assert.Empty (app.Showing<Podcast> ());
				Assert.False (renderer.HasContent ());
				Assert.Single (app.Showing<ElementExplorer> ());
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
				Assert.Empty (app.Showing<ElementPreview> ().Single ().Descendants ().OfType<SelectorButton> ().Where (b => AppHarness.Shows (b) && (b.A11y == "Video" || b.A11y == "Podcast")));
				app.TouchTile (2, true);
				Assert.DoesNotContain (app.Showing<ElementExplorer> ().Single ().Descendants ().OfType<SelectorButton> (), b => b.A11y == "Podcast" && AppHarness.Shows (b));
				app.Back ();

				// Videos for Helium: the id is what follows the last "/" of each address.
				AppGeneral.ElementSummaries [2].videos = new List<string> { "https://youtu.be/He_2-x", "https://www.youtube.com/embed/Hel", "NoSlash" };
				app.TouchTile (1);
				app.TouchTile (2);
				app.Click (In<ElementPreview> (app, "Video"));
				ContinueWarning (app, false);
				Assert.Equal (new [] { "He_2-x", "Hel", "NoSlash" }, app.Showing<Video> ().Select (v => v.YouTubeID));
				Assert.DoesNotContain (app.Showing<ElementPreview> ().Single ().Descendants ().OfType<SelectorButton> (), b => b.A11y == "Podcast" && AppHarness.Shows (b));
				Assert.Empty (AppHarness.Loop.Errors);
			}
		}
	}
}
