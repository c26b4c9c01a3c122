/*
 * Runs an action on the UI thread of MainActivity.TheMainActivity, writing a console message
 * instead of letting any exception escape while posting or running it.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;

namespace IxneZo
{
	public class DelayedExecution_Android : SolteLin.IDelayedExecution
	{
		public DelayedExecution_Android ()
		{
		}

		public void OnMainThread (Action onUIThread)
		{
			try {
				// If MainActivity.OnCreate has not run yet, the null reference lands in the outer
				// catch.
				ObtaRo.Android.MainActivity.TheMainActivity.RunOnUiThread (
					() => {
						try {
							onUIThread ();
						} catch  (Exception e) {
							System.Console.WriteLine ("Exception in OnMainThread: MainActivity.TheMainActivity.RunOnUiThread");
						}
					}
				);
			} catch  (Exception e) {
				System.Console.WriteLine ("Exception in OnMainThread");
			}
		}
	}
}
