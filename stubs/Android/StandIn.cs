// Stand-in for the Android host (no Android on this machine): the OS's part that the Android head relies on
// (one UI thread with a clock, the device, the app's files) and what start/ and the tests use to drive it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.StandIn
{
	/// <summary>
	/// The one UI thread: posted actions and timers, run by whichever thread pumps the loop. Its clock
	/// (milliseconds) moves with real time while the loop runs, and jumps when a test calls Advance.
	/// </summary>
	public sealed class UiLoop
	{
		public static readonly UiLoop Main = new UiLoop ();

		class Timer { public long Due, Interval, Seq; public Func<bool> Callback; public bool Persistent; }

		readonly object gate = new object ();
		readonly Queue<Action> posted = new Queue<Action> ();
		readonly List<Timer> timers = new List<Timer> ();
		readonly AutoResetEvent signal = new AutoResetEvent (false);
		readonly Stopwatch real = Stopwatch.StartNew ();
		long lastReal, seq;
		int loopThread = -1;
		bool quit;

		/// <summary>Exceptions that reached the loop (also printed).</summary>
		public readonly List<Exception> Errors = new List<Exception> ();

		public long Now { get; private set; }

		public bool HasQuit => quit;

		public bool IsOnLoopThread => Environment.CurrentManagedThreadId == loopThread;

		public void Post (Action action)
		{
			lock (gate)
				posted.Enqueue (action);
			signal.Set ();
		}

		public void StartTimer (TimeSpan interval, Func<bool> callback, bool persistent = false)
		{
			lock (gate)
				timers.Add (new Timer { Due = Now + (long)interval.TotalMilliseconds, Interval = Math.Max (1, (long)interval.TotalMilliseconds), Callback = callback, Seq = seq++, Persistent = persistent });
			signal.Set ();
		}

		public void Quit ()
		{
			quit = true;
			signal.Set ();
		}

		/// <summary>Clears what a previous run left (not the persistent animation ticker).</summary>
		public void Reset ()
		{
			lock (gate) {
				posted.Clear ();
				timers.RemoveAll (t => !t.Persistent);
			}
			Errors.Clear ();
			quit = false;
		}

		/// <summary>Runs the loop on this thread until the app exits (JavaSystem.Exit).</summary>
		public void Run ()
		{
			Pump (() => false, Timeout.InfiniteTimeSpan);
		}

		/// <summary>Runs the loop on this thread until done() holds, the app exits or the real timeout passes.</summary>
		public bool RunUntil (Func<bool> done, TimeSpan timeout)
		{
			Pump (done, timeout);
			return done ();
		}

		/// <summary>Moves the clock on by span, running every timer due on the way, in order.</summary>
		public void Advance (TimeSpan span)
		{
			Enter (out var saved);
			try {
				long target = Now + (long)span.TotalMilliseconds;
				while (!quit) {
					RunPosted ();
					Timer next;
					lock (gate)
						next = timers.Where (t => t.Due <= target).OrderBy (t => t.Due).ThenBy (t => t.Seq).FirstOrDefault ();
					if (next == null)
						break;
					Now = Math.Max (Now, next.Due);
					RunTimer (next);
				}
				Now = Math.Max (Now, target);
				RunPosted ();
			} finally {
				SynchronizationContext.SetSynchronizationContext (saved);
			}
		}

		void Enter (out SynchronizationContext saved)
		{
			loopThread = Environment.CurrentManagedThreadId;
			saved = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext (new LoopContext (this));
			lastReal = real.ElapsedMilliseconds;
		}

		void Pump (Func<bool> done, TimeSpan timeout)
		{
			Enter (out var saved);
			var started = real.Elapsed;
			try {
				while (!quit && !done () && (timeout == Timeout.InfiniteTimeSpan || real.Elapsed - started < timeout)) {
					long r = real.ElapsedMilliseconds;
					Now += r - lastReal;
					lastReal = r;
					bool ran = RunPosted ();
					Timer next;
					lock (gate)
						next = timers.OrderBy (t => t.Due).ThenBy (t => t.Seq).FirstOrDefault ();
					if (next != null && next.Due <= Now) {
						RunTimer (next);
						ran = true;
					}
					if (!ran)
						signal.WaitOne ((int)Math.Clamp ((next?.Due ?? Now + 50) - Now, 1, 50));
				}
			} finally {
				SynchronizationContext.SetSynchronizationContext (saved);
			}
		}

		bool RunPosted ()
		{
			bool ran = false;
			while (!quit) {
				Action a;
				lock (gate) {
					if (posted.Count == 0)
						break;
					a = posted.Dequeue ();
				}
				Guard (a);
				ran = true;
			}
			return ran;
		}

		void RunTimer (Timer t)
		{
			lock (gate)
				timers.Remove (t);
			bool again = false;
			Guard (() => again = t.Callback ());
			if (again) {
				t.Due += t.Interval;
				if (t.Due < Now)
					t.Due = Now;
				lock (gate)
					timers.Add (t);
			}
		}

		void Guard (Action a)
		{
			try {
				a ();
			} catch (Exception e) {
				Errors.Add (e);
				Console.Error.WriteLine ("[android] exception on the UI thread: " + e);
			}
		}

		class LoopContext : SynchronizationContext
		{
			readonly UiLoop loop;

			public LoopContext (UiLoop loop) { this.loop = loop; }

			public override void Post (SendOrPostCallback d, object state) => loop.Post (() => d (state));

			public override void Send (SendOrPostCallback d, object state)
			{
				if (loop.IsOnLoopThread) {
					d (state);
					return;
				}
				using (var done = new ManualResetEventSlim ()) {
					loop.Post (() => { try { d (state); } finally { done.Set (); } });
					done.Wait ();
				}
			}

			public override SynchronizationContext CreateCopy () => this;
		}
	}

	/// <summary>The device and the OS around the app: screen, network, the app's files, launches.</summary>
	public static class Host
	{
		/// <summary>Screen in pixels and dpi. OBTARO_DEVICE=phone gives 1080x1920 at 420 dpi, else a 1920x1200 tablet at 240 dpi.</summary>
		public static int WidthPixels, HeightPixels, Dpi;

		/// <summary>Set from the running activity's ScreenOrientation: a landscape activity turns the screen so its width is the longer side.</summary>
		public static bool Landscape { get; private set; }

		/// <summary>Network state read by ConnectivityManager; OBTARO_NETWORK=off starts offline.</summary>
		public static bool Online = Environment.GetEnvironmentVariable ("OBTARO_NETWORK") != "off";

		/// <summary>Folder holding AndroidManifest.xml, Assets/ and Resources/raw/: by default beside the app assembly.</summary>
		public static string AppDir;

		/// <summary>The manifest read for the package name and versionName (default AppDir/AndroidManifest.xml).</summary>
		public static string ManifestPath;

		public static Assembly AppAssembly { get; private set; }

		public static Android.App.Application Application { get; private set; }

		public static readonly List<Android.App.Activity> Activities = new List<Android.App.Activity> ();

		/// <summary>ACTION_VIEW intents the app sent, and addresses Forms opened (Device.OpenUri).</summary>
		public static readonly List<Android.Content.Intent> ViewIntents = new List<Android.Content.Intent> ();
		public static readonly List<Uri> OpenedUris = new List<Uri> ();

		/// <summary>Raised when the app calls Forms.Init (a test may prepare process state there).</summary>
		public static event Action FormsInitialising;

		internal static void OnFormsInit () => FormsInitialising?.Invoke ();

		static Host ()
		{
			SetDevice (Environment.GetEnvironmentVariable ("OBTARO_DEVICE"));
		}

		public static void SetDevice (string kind)
		{
			if (kind == "phone") {
				WidthPixels = 1080; HeightPixels = 1920; Dpi = 420;
			} else {
				WidthPixels = 1920; HeightPixels = 1200; Dpi = 240;
			}
		}

		/// <summary>The activity marked MainLauncher = true in the app assembly.</summary>
		public static Type FindLauncher (Assembly app) => app.GetTypes ().First (t => t.GetCustomAttribute<Android.App.ActivityAttribute> ()?.MainLauncher == true);

		/// <summary>
		/// Starts the app as the launcher does: makes the files folder, creates the app's Application
		/// and posts the start of the activity to the UI loop (run it with UiLoop.Main.Run).
		/// </summary>
		public static void Launch (Type activity)
		{
			UiLoop.Main.Reset ();
			Activities.Clear ();
			ViewIntents.Clear ();
			OpenedUris.Clear ();
			AppAssembly = activity.Assembly;
			AppDir = AppDir ?? Path.GetDirectoryName (AppAssembly.Location);
			// On Linux MyDocuments is "" until the folder exists; a device always has its files folder.
			Directory.CreateDirectory (Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
			var appType = AppAssembly.GetTypes ().FirstOrDefault (t => t.IsSubclassOf (typeof (Android.App.Application)) && t.GetCustomAttribute<Android.App.ApplicationAttribute> () != null);
			Application = appType != null ? (Android.App.Application)Activator.CreateInstance (appType) : new Android.App.Application ();
			UiLoop.Main.Post (() => {
				Application.OnCreate ();
				Application.StartActivity (activity);
			});
		}

		internal static void Start (Type activity)
		{
			var o = activity.GetCustomAttribute<Android.App.ActivityAttribute> ()?.ScreenOrientation;
			Landscape = o == Android.Content.PM.ScreenOrientation.Landscape || o == Android.Content.PM.ScreenOrientation.SensorLandscape;
			var a = (Android.App.Activity)Activator.CreateInstance (activity);
			Activities.Add (a);
			Console.WriteLine ("[android] activity started: " + activity.FullName);
			a.Create ();
		}
	}
}
