/*
 * Reads text files from the app's bundled assets for the localisation library, through the
 * Activity passed in. FileExists probes by opening and closing the asset, and GetFile reads it
 * whole.
 */
using System;

using System.IO;

using SolteLin;

using Android.App;

namespace IxneZo
{
	public class i18nHelperAndroid : Ii18nHelper
	{
		Activity activity;

		public string BaseName { get; set; }

		public i18nHelperAndroid (Activity activity)
		{
			this.activity = activity;
			BaseName = "";
		}

		public bool FileExists (string filename)
		{

			bool exists = false;

			try
			{
				var stream = activity.Assets.Open(filename);
				stream.Close ();
				exists = true;
			}
			catch (Exception e)
			{
				exists = false;
			}

			return exists;
		}

		public string GetFile (string filename)
		{
			string str = "";

			// Unlike FileExists, a missing asset throws here to the caller.
			var sr = new StreamReader(activity.Assets.Open(filename));
			str = sr.ReadToEnd ();;
			sr.Close ();

			return str;
		}
	}
}
