using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.StandIn;
using ObtaRo.Android;
using Xamarin.Forms;
using Xunit;

namespace ObtaRo.Tests
{
	/// <summary>Tests that start the app share Forms' and the app's process state: they run one at a time.</summary>
	[CollectionDefinition("App", DisableParallelization = true)]
	public class AppCollection
	{
	}

	/// <summary>
	/// Starts the app as start/ does (the MainLauncher activity through the Android stand-in, then the
	/// UI loop) with its own files folder, and gives the test the page MainActivity sets. Each start
	/// begins as a new process would: the app's static state is cleared first.
	/// </summary>
	public sealed class AppHarness : IDisposable
	{
		static readonly string originalHome = Environment.GetEnvironmentVariable ("HOME");
		static readonly Assembly app = typeof (MainActivity).Assembly;
		static List<FieldInfo> madeAtStart = new List<FieldInfo> ();

		static AppHarness ()
		{
			// Singletons that a field initialiser makes on first use (they read the database): made
			// again where the app first needs them, when it starts Forms after opening the database.
			Host.FormsInitialising += () => {
				foreach (var f in madeAtStart)
					f.SetValue (null, Activator.CreateInstance (f.FieldType, true));
			};
		}

		public string Home { get; }

		/// <summary>The app's files folder (MyDocuments), where the database is copied.</summary>
		public string FilesDir => Path.Combine (Home, "Documents");

		public Page Page => Xamarin.Forms.Application.Current?.MainPage;

		public MainActivity Activity => Host.Activities.OfType<MainActivity> ().LastOrDefault ();

		public static UiLoop Loop => UiLoop.Main;

		AppHarness (string home) { Home = home; }

		/// <summary>
		/// Launches the app on a tablet or a phone and runs the loop until MainActivity has set its
		/// page. home: an existing HOME to start again in (default: a new temporary one);
		/// versionName: the app version the manifest gives (default: the shipped manifest's).
		/// </summary>
		public static AppHarness Start (string device = "tablet", string home = null, string versionName = null)
		{
			home = home ?? Directory.CreateTempSubdirectory ("obtaro-home-").FullName;
			Environment.SetEnvironmentVariable ("HOME", home);
			Host.SetDevice (device);
			Host.Online = true;
			Host.ManifestPath = versionName == null ? null : Manifest (home, versionName);
			NewProcess ();
			global::Android.Gms.Analytics.Tracker.Hits.Clear ();
			Bugsnag.BugsnagClient.Received.Clear ();
			global::Android.Media.MediaPlayer.DataSources.Clear ();

			var harness = new AppHarness (home);
			Host.Launch (Host.FindLauncher (app));
			Loop.RunUntil (() => harness.Page != null, TimeSpan.FromSeconds (60));
			Assert.True (harness.Page != null, "MainActivity set no page; errors: " + string.Join ("\n", Loop.Errors));
			// Let the work the start posted run (layout, the first timers).
			Loop.Advance (TimeSpan.FromMilliseconds (100));
			return harness;
		}

		/// <summary>A copy of the shipped manifest with another versionName, kept outside the files folder.</summary>
		static string Manifest (string home, string versionName)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			var doc = XDocument.Load (Path.Combine (Path.GetDirectoryName (app.Location), "AndroidManifest.xml"));
			doc.Root.SetAttributeValue (android + "versionName", versionName);
			var path = Path.Combine (home, "AndroidManifest-" + versionName + ".xml");
			doc.Save (path);
			return path;
		}

		/// <summary>
		/// Clears the shared library's static state as a new process has it: caches emptied, lazily
		/// made singletons and saved views dropped, i18n not yet initialised; Forms' current app too.
		/// </summary>
		static void NewProcess ()
		{
			Xamarin.Forms.Application.Current = null;
			madeAtStart = new List<FieldInfo> ();
			foreach (var type in typeof (AppGeneral).Assembly.GetTypes ().Where (t => !t.ContainsGenericParameters)) {
				foreach (var f in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsLiteral || f.IsInitOnly || f.FieldType.IsValueType || f.FieldType == typeof (string) || f.FieldType.IsArray || typeof (Delegate).IsAssignableFrom (f.FieldType))
						continue;
					if (f.FieldType == type && type.TypeInitializer != null && type.GetConstructor (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null) != null) {
						madeAtStart.Add (f);
						continue;
					}
					var value = f.GetValue (null);
					if (value is IDictionary d)
						d.Clear ();
					else if (value is IList l)
						l.Clear ();
					else
						f.SetValue (null, null);
				}
			}
			typeof (GC_XamarinLib.i18n).GetField ("isInitialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, false);
			// Headings loads on first use, while its cache is null.
			typeof (Headings).GetField ("headings", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		}

		/// <summary>Every visual element on the page (and in its overlays).</summary>
		public IEnumerable<VisualElement> Elements => Page.Descendants ().OfType<VisualElement> ();

		/// <summary>True when the element is on the page and it and all its parents are visible.</summary>
		public static bool Shows (Element e)
		{
			for (; e != null && !(e is Page); e = e.Parent)
				if (e is VisualElement v && !v.IsVisible)
					return false;
			return e is Page;
		}

		/// <summary>Runs the loop for span of the stand-in's clock (timers due on the way run).</summary>
		public void Wait (double milliseconds = 100) => Loop.Advance (TimeSpan.FromMilliseconds (milliseconds));

		/// <summary>Runs the loop in real time until done() holds (for work the app awaits with Task.Delay).</summary>
		public bool WaitUntil (Func<bool> done, double seconds = 10) => Loop.RunUntil (done, TimeSpan.FromSeconds (seconds));

		/// <summary>The shown views of type T that match.</summary>
		public IEnumerable<T> Showing<T> (Func<T, bool> match = null) where T : Element =>
			Page.Descendants ().OfType<T> ().Where (v => Shows (v) && (match == null || match (v)));

		/// <summary>The shown button with this text (or accessibility label for image buttons).</summary>
		public SelectorButton ButtonCalled (string text) =>
			Showing<SelectorButton> (b => b.Text == text || b.A11y == text).First ();

		/// <summary>A user's click on a button, delivered on the UI thread as a device does; then the loop runs what it posted.</summary>
		public void Click (Button button)
		{
			Loop.Post (() => ((IButtonController)button).SendClicked ());
			Wait ();
		}

		/// <summary>A user's tap on a view with a tap gesture, on the UI thread.</summary>
		public void Tap (View view)
		{
			foreach (var g in view.GestureRecognizers.OfType<TapGestureRecognizer> ().ToList ())
				Loop.Post (() => g.SendTapped (view));
			Wait ();
		}

		/// <summary>A finger down and up on an element's tile, sent to the periodic table's renderer.</summary>
		public void TouchTile (int atomicNumber, bool doubleTap = false)
		{
			var table = Page.Descendants ().OfType<PeriodicTable> ().Single ();
			var tile = table.Children.OfType<ElementWidget> ().Single (w => w.GetElement ().atomic_number == atomicNumber);
			var renderer = (Xamarin.Forms.Platform.Android.VisualElementRenderer<AbsoluteLayout>)Xamarin.Forms.Platform.Android.Platform.GetRenderer (table);
			float scale = Host.Dpi / 160f;
			float x = (float)tile.Bounds.Center.X * scale, y = (float)tile.Bounds.Center.Y * scale;
			for (int i = 0; i < (doubleTap ? 2 : 1); i++) {
				renderer.OnTouchEvent (global::Android.Views.MotionEvent.Obtain (0, 0, global::Android.Views.MotionEventActions.Down, x, y, 0));
				renderer.OnTouchEvent (global::Android.Views.MotionEvent.Obtain (0, 0, global::Android.Views.MotionEventActions.Up, x, y, 0));
				Wait (50);
			}
			Wait ();
		}

		/// <summary>Android's back button.</summary>
		public void Back ()
		{
			Activity.OnBackPressed ();
			Wait ();
		}

		public void Dispose ()
		{
			// Animations still running (the explorer's fades) end before the next start resets the app.
			Wait (6000);
			try {
				TorratiaData.Instance ().Connection ().Close ();
			} catch (Exception) {
			}
			Environment.SetEnvironmentVariable ("HOME", originalHome);
		}
	}
}
