using System;

using Android.App;

namespace ObtaRo.Android
{
	/// <summary>
	/// The app's Application. It starts the crash reporter before any activity, so MainActivity can
	/// report its life cycle to it.
	/// </summary>
	[Application]
	public class AndroidApp : Application
	{
		const string bugsnagApiKey = "00000000000000000000000000000000";

		public Bugsnag.BugsnagClient BugsnagClient;

		public override void OnCreate ()
		{
			base.OnCreate ();

			BugsnagClient = new Bugsnag.BugsnagClient (this, bugsnagApiKey);
		}
	}
}
