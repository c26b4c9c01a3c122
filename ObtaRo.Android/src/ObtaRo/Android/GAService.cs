using System;

using Android.App;
using Android.Gms.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(ObtaRo.Android.GAService))]

namespace ObtaRo.Android
{
	/// <summary>
	/// Hands tracked pages, events and exceptions on to Google Analytics. DependencyService makes its
	/// own instance, so the tracker is shared by every instance once Initialize_NativeGAS has run.
	/// </summary>
	public class GAService : IGAService
	{
		const string trackingId = "UA-00000000-0";

		static GAService thisRef;

		static Tracker tracker;

		static public GAService GetGASInstance ()
		{
			if (thisRef == null)
				thisRef = new GAService ();

			return thisRef;
		}

		public void Initialize_NativeGAS (Activity activity)
		{
			tracker = GoogleAnalytics.GetInstance (activity).NewTracker (trackingId);
		}

		public void Track_App_Page (string PageNameToTrack)
		{
			tracker.SetScreenName (PageNameToTrack);
			tracker.Send (new HitBuilders.ScreenViewBuilder ().Build ());
		}

		public void Track_App_Event (string GAEventCategory, string EventToTrack)
		{
			tracker.Send (new HitBuilders.EventBuilder ().SetCategory (GAEventCategory).SetAction (EventToTrack).Build ());
		}

		public void Track_App_Exception (string ExceptionMessageToTrack, bool isFatalException)
		{
			tracker.Send (new HitBuilders.ExceptionBuilder ().SetDescription (ExceptionMessageToTrack).SetFatal (isFatalException).Build ());
		}
	}
}
