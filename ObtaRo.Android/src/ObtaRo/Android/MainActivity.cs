/*
 * Starts the Android app. The activity records itself for static access and sets up localisation,
 * the SQLite database, analytics and Xamarin.Forms. It then picks a tablet or phone page from the
 * physical screen diagonal. The database is replaced from a bundled raw resource when it is
 * missing or the recorded version differs, with existing Setting rows read first and handed to
 * TorratiaData. A one-second timer keeps reporting connectivity, and lifecycle events go to the
 * application's Bugsnag client.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Android.Util;

using ObtaRo;

namespace ObtaRo.Android
{
	[Activity (ScreenOrientation = global::Android.Content.PM.ScreenOrientation.SensorLandscape, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity, IAppGeneral
	{
		/// <summary>
		/// DelayedExecution_Android posts to the UI thread through this instance.
		/// </summary>
		static public MainActivity TheMainActivity;

		const string versionFile = "version.txt";

		public SQLite.SQLiteConnection makeConnection (string path)
		{
			return new SQLite.SQLiteConnection (path);
		}

		protected override void OnCreate (Bundle bundle)
		{
			// Set static app version
			string version = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;

			// Assigned before base.OnCreate and before any helper below is built.
			TheMainActivity = this;
			base.OnCreate (bundle);

			GC_XamarinLib.i18n.Initialise(new IxneZo.i18nHelperAndroid(this), "lang_", GC_XamarinLib.i18n.Format.JSON, "enGB");

			// GetDbPath fills this with the settings saved in the old database before it is
			// overwritten.
			List<Setting> settings = new List<Setting> ();

			// Get DB file. Copy if it is new, or an app upgrade
			string path = GetDbPath (version, settings);

			// Database repository
			TorratiaData.Initialise (makeConnection (path), settings);

			GAService.GetGASInstance().Initialize_NativeGAS(this);

			Xamarin.Forms.Forms.Init (this, bundle);

			// Decice type can be determined from screen size
			DisplayMetrics dm = Resources.DisplayMetrics;
			// Width and height in dp; for example, 1920 px at density 2.0 gives 960.
			int width = ConvertPixelsToDp (dm.WidthPixels);
			int height = ConvertPixelsToDp (dm.HeightPixels);

			// Diagonal in inches; for example, 1920x1200 at 320 dpi gives sqrt(5126400) ≈ 2264 /
			// 320 ≈ 7.08, which is above 6.8, so the tablet page is chosen.
			double inches = Math.Sqrt (dm.WidthPixels * dm.WidthPixels + dm.HeightPixels * dm.HeightPixels) / (int)dm.DensityDpi;

			this.Window.SetFlags (global::Android.Views.WindowManagerFlags.Fullscreen, global::Android.Views.WindowManagerFlags.Fullscreen);

			if (inches > 6.8)
			{
				// Density divided by ScaledDensity is the inverse of the user's font scale: 1 at
				// default, 0.5 at double size.
				AppGeneral.Intialise (AppGeneral.DeviceType.Tablet, width, height, version,
					this, Resources.DisplayMetrics.Density / Resources.DisplayMetrics.ScaledDensity, Connectivity ());
				SetPage (new MainPageTablet ());
			}
			else
			{
				AppGeneral.Intialise (AppGeneral.DeviceType.Phone, width, height, version,
					this, Resources.DisplayMetrics.Density / Resources.DisplayMetrics.ScaledDensity, Connectivity ());
				SetPage (new MainPagePhone ());
			}

            AppGeneral.Instance.Scale = Resources.DisplayMetrics.Density;

			// We need to periodically check the network state
			// as we only get a network state change notification when it goes on->off
			// or off->on; not if wifi is on, and 3G goes off, or vv.
			Xamarin.Forms.Device.StartTimer (new TimeSpan (0, 0, 1), () => {
				AppGeneral.Instance.OnNetworkStatusChange (Connectivity ());
				// Returning true keeps the timer repeating.
				return true;
			});

			BugsnagClient.OnActivityCreated (this);
		}

		ConnectivityManager connectivityManager;

		bool Connectivity ()
		{
			// The manager is looked up once and cached; with no service or no active network, the
			// result is false.
			if (connectivityManager == null)
				connectivityManager = (ConnectivityManager)GetSystemService ("connectivity");

			if (connectivityManager == null)
				return false;

			NetworkInfo ni = connectivityManager.ActiveNetworkInfo;

			return ni != null && ni.IsConnectedOrConnecting;
		}

		public void ConsoleOut (string str)
		{
			Console.WriteLine (str);
		}

		int ConvertPixelsToDp (float pixelValue)
		{
			return (int)((pixelValue) / Resources.DisplayMetrics.Density);
		}

		string GetDbPath (string version, List<Setting> settings)
		{
			MainActivity context = this;

			string dbDir = System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyDocuments);

			string dbPath = Path.Combine (dbDir, TorratiaData.dbFile);

			string versionFilePath = Path.Combine (dbDir, versionFile);

			bool copyDb = false;

			bool getSettings = true;

			// A missing DB means copy without settings; a missing or different version file means
			// copy but keep the settings; otherwise the existing DB is used.
			if (!File.Exists (dbPath)) {
				Console.WriteLine("DB does not exist - copy DB");
				copyDb = true;
				getSettings = false; // No existing DB, so there are no saved settings to collect
			} else {
				if (!File.Exists (versionFilePath)) {
					Console.WriteLine ("App version file does not exist - copy DB");
					copyDb = true;
				} else {
					if (File.ReadAllText (versionFilePath) != version) {
						Console.WriteLine ("New app version "+version+" - copy DB");
						copyDb = true;
					}
				}
			}

			// Get the saved db settings that will not be overwritten in DB copy	
			if (getSettings) {
				// An error here leaves whatever settings were collected so far.
				try {
					var conn = makeConnection (dbPath);
					foreach (Setting s in conn.Table<Setting> ().ToList ()) {
						settings.Add (s);
					}
					conn.Close ();
				} catch (Exception e) {
				}
			}

			if (copyDb) {
				try {
					File.Delete (dbPath);
				} catch  (Exception e) {
				}

				// The bundled database overwrites the file at dbPath.
				Stream readStream = context.Resources.OpenRawResource (Resource.Raw.element_database);
				FileStream writeStream = new FileStream (dbPath, FileMode.Create, FileAccess.Write);
				ReadWriteStream (readStream, writeStream);

				// Remove any downloaded image files
				try {
					// Matches on the full path, so "element" or "jpg" in the folder name also
					// counts.
					foreach (string file in Directory.GetFiles(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments))) {
						if (file.Contains ("element") && file.Contains ("jpg")) {
							File.Delete (file);
						}
					}
				}
				catch (Exception e) {
				}
			}

			// Written on every start, so the next start compares against this version.
			File.WriteAllText (versionFilePath, version);

			return dbPath;
		}

		private void ReadWriteStream (Stream readStream, Stream writeStream)
		{
			// Copies in 256-byte chunks until Read returns 0, then closes both streams, so the
			// caller must not reuse them.
			int Length = 256;
			Byte[] buffer = new Byte[Length];
			int bytesRead = readStream.Read (buffer, 0, Length);

			while (bytesRead > 0) {
				writeStream.Write (buffer, 0, bytesRead);
				bytesRead = readStream.Read (buffer, 0, Length);
			}
			readStream.Close ();
			writeStream.Close ();
		}

		public override void OnBackPressed ()
		{
            // The process exits only when AppGeneral returns true; otherwise nothing happens,
            // because base.OnBackPressed is never called.
            if (AppGeneral.Instance.OnBackPressed())
            {
                Java.Lang.JavaSystem.Exit(0);
            }
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			BugsnagClient.OnActivityResumed (this);
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			BugsnagClient.OnActivityPaused (this);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			BugsnagClient.OnActivityDestroyed (this);
		}

		/// <summary>
		/// Requires the application object to be an AndroidApp, or the cast throws.
		/// </summary>
		Bugsnag.BugsnagClient BugsnagClient => ((AndroidApp)Application).BugsnagClient;
	}


}
