// Stand-in for the Bugsnag Android client and Google Analytics (no Android, no network here): they
// print what they receive and keep it in a list a test can read.
using System;
using System.Collections.Generic;

namespace Bugsnag
{
	public class BugsnagClient
	{
		public static readonly List<string> Received = new List<string> ();

		public BugsnagClient (Android.Content.Context context, string apiKey) => Note ("started");

		public void OnActivityCreated (Android.App.Activity activity) => Note ("created " + activity.GetType ().Name);
		public void OnActivityResumed (Android.App.Activity activity) => Note ("resumed " + activity.GetType ().Name);
		public void OnActivityPaused (Android.App.Activity activity) => Note ("paused " + activity.GetType ().Name);
		public void OnActivityDestroyed (Android.App.Activity activity) => Note ("destroyed " + activity.GetType ().Name);

		static void Note (string what)
		{
			Received.Add (what);
			Console.WriteLine ("[bugsnag] " + what);
		}
	}
}

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics : Java.Lang.Object
	{
		/// <summary>
		/// Each call returns a new instance here, whereas Google Analytics returns one shared
		/// instance.
		/// </summary>
		public static GoogleAnalytics GetInstance (Android.Content.Context context) => new GoogleAnalytics ();

		public Tracker NewTracker (string trackingId) => new Tracker ();
	}

	public class Tracker : Java.Lang.Object
	{
		/// <summary>Every hit sent, with the screen name ("&amp;cd") it was sent on.</summary>
		public static readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>> ();

		string screen;

		public void SetScreenName (string screenName) => screen = screenName;

		/// <summary>
		/// Nothing is sent anywhere: the hit is stamped with the screen in the caller's own
		/// dictionary, then kept in Hits and printed.
		/// </summary>
		public void Send (IDictionary<string, string> hit)
		{
			hit ["&cd"] = screen;
			Hits.Add (hit);
			Console.WriteLine ("[analytics] " + string.Join (" ", hit));
		}
	}

	public static class HitBuilders
	{
		public class ScreenViewBuilder
		{
			public IDictionary<string, string> Build () => new Dictionary<string, string> { ["&t"] = "screenview" };
		}

		public class EventBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "event" };

			public EventBuilder SetCategory (string category) { hit ["&ec"] = category; return this; }
			public EventBuilder SetAction (string action) { hit ["&ea"] = action; return this; }
			public IDictionary<string, string> Build () => hit;
		}

		public class ExceptionBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "exception" };

			public ExceptionBuilder SetDescription (string description) { hit ["&exd"] = description; return this; }
			public ExceptionBuilder SetFatal (bool fatal) { hit ["&exf"] = fatal ? "1" : "0"; return this; }
			public IDictionary<string, string> Build () => hit;
		}
	}
}
