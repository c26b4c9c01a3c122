// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.StandIn;

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	public class Application : Android.Content.Context
	{
		public virtual void OnCreate ()
		{
		}
	}

	public class Activity : Android.Content.Context
	{
		public Application Application => Host.Application;

		public Android.Views.Window Window { get; } = new Android.Views.Window ();

		/// <summary>
		/// Runs OnCreate with a null bundle and then OnResume. Android also calls OnStart between
		/// the two, which this stub has no method for.
		/// </summary>
		internal void Create ()
		{
			OnCreate (null);
			OnResume ();
		}

		protected virtual void OnCreate (Android.OS.Bundle savedInstanceState) { }

		protected virtual void OnResume () { }

		protected virtual void OnPause () { }

		protected virtual void OnDestroy () { }

		public virtual void OnBackPressed () => Finish ();

		public virtual void Finish ()
		{
			UiLoop.Main.Post (() => {
				if (!Host.Activities.Remove (this))
					return;
				OnPause ();
				OnDestroy ();
				Console.WriteLine ("[android] activity finished: " + GetType ().FullName);
			});
		}

		public void RunOnUiThread (Action action)
		{
			if (UiLoop.Main.IsOnLoopThread)
				action ();
			else
				UiLoop.Main.Post (action);
		}
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public Context ApplicationContext => Host.Application;

		public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager ();

		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources ();

		public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager ();

		public string PackageName => Android.Content.PM.PackageManager.Manifest ().Attribute ("package")?.Value;

		/// <summary>
		/// Only "connectivity" gives a service here, and every other name gives null. Android
		/// returns system services for many more names.
		/// </summary>
		public Java.Lang.Object GetSystemService (string name) => name == "connectivity" ? new Android.Net.ConnectivityManager () : null;

		/// <summary>As on a device, the new activity starts on the UI thread after the current work.</summary>
		public void StartActivity (Type type) => UiLoop.Main.Post (() => Host.Start (type));

		/// <summary>
		/// Only ACTION_VIEW intents are recorded and printed, and any other intent is dropped
		/// silently. Android would resolve the intent, or throw when no activity handles it.
		/// </summary>
		public void StartActivity (Intent intent)
		{
			if (intent.Action == Intent.ActionView) {
				Host.ViewIntents.Add (intent);
				Console.WriteLine ("[android] view intent: " + intent.Data);
			}
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		public string Action { get; }
		public Android.Net.Uri Data { get; }
		public Dictionary<string, object> Extras { get; } = new Dictionary<string, object> ();

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent PutExtra (string name, bool value)
		{
			Extras [name] = value;
			return this;
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Landscape = 0, SensorLandscape = 6 }

	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

	public enum PackageInfoFlags { }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static XElement Manifest () => XDocument.Load (Host.ManifestPath ?? Path.Combine (Host.AppDir, "AndroidManifest.xml")).Root;

		/// <summary>
		/// Both arguments are ignored and the version is read from the manifest file. On Android an
		/// unknown package name throws NameNotFoundException.
		/// </summary>
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			XNamespace android = "http://schemas.android.com/apk/res/android";
			return new PackageInfo { VersionName = Manifest ().Attribute (android + "versionName")?.Value };
		}
	}
}

namespace Android.Content.Res
{
	public class AssetManager : Java.Lang.Object
	{
		public Stream Open (string fileName) => File.OpenRead (Path.Combine (Host.AppDir, "Assets", fileName));
	}

	public class Resources : Java.Lang.Object
	{
		public Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics ();

		/// <summary>Opens Resources/raw/NAME, NAME being the field of the app's Resource.Raw class that holds id.</summary>
		public Stream OpenRawResource (int id)
		{
			var name = Fields ("Raw").First (f => (int)f.GetValue (null) == id).Name;
			var dir = Path.Combine (Host.AppDir, "Resources", "raw");
			var file = Directory.GetFiles (dir).Where (f => Path.GetFileNameWithoutExtension (f) == name || Path.GetFileName (f) == name).OrderBy (f => f.Length).First ();
			return File.OpenRead (file);
		}

		/// <summary>Drawables are blank placeholders.</summary>
		public Android.Graphics.Drawables.Drawable GetDrawable (int id) => new Android.Graphics.Drawables.Drawable { ResourceId = id };

		/// <summary>Looks name up in the app's Resource classes; 0 when there is none.</summary>
		public int GetIdentifier (string name, string defType, string defPackage)
		{
			var kind = char.ToUpperInvariant (defType [0]) + defType.Substring (1);
			var field = Fields (kind).FirstOrDefault (f => f.Name == name);
			return field == null ? 0 : (int)field.GetValue (null);
		}

		static IEnumerable<System.Reflection.FieldInfo> Fields (string kind) =>
			Host.AppAssembly.GetTypes ().Where (t => t.Name == kind && t.DeclaringType?.Name == "Resource")
				.SelectMany (t => t.GetFields ()).Where (f => f.IsLiteral && f.FieldType == typeof (int));
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
	}

	public class Handler : Java.Lang.Object
	{
	}
}

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public static class ResourceIdManager
	{
		public static void UpdateIdValues ()
		{
		}
	}
}

namespace Android.Net
{
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo () : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		/// <summary>
		/// This is a fixed true, so a connection counts as up whenever ActiveNetworkInfo is
		/// non-null, that is, whenever Host.Online is set.
		/// </summary>
		public bool IsConnectedOrConnecting => true;
	}

	public class Uri : Java.Lang.Object
	{
		string text;

		public static Uri Parse (string uriString) => new Uri { text = uriString };

		public override string ToString () => text;
	}
}

namespace Android.Util
{
	public enum DisplayMetricsDensity { High = 240, D420 = 420 }

	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

	public class DisplayMetrics : Java.Lang.Object
	{
		public int WidthPixels { get; } = Host.Landscape ? Math.Max (Host.WidthPixels, Host.HeightPixels) : Host.WidthPixels;
		public int HeightPixels { get; } = Host.Landscape ? Math.Min (Host.WidthPixels, Host.HeightPixels) : Host.HeightPixels;
		public DisplayMetricsDensity DensityDpi { get; } = (DisplayMetricsDensity)Host.Dpi;
		public float Density { get; } = Host.Dpi / 160f;
		public float ScaledDensity { get; } = Host.Dpi / 160f;
	}

	public static class TypedValue
	{
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics) =>
			unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
	}

	public static class StateSet
	{
		public static IList<int> WildCard { get; } = new int [0];
	}
}

namespace Android
{
	public static class Resource
	{
		public static class Attribute
		{
			public const int StatePressed = 16842919;
		}
	}
}
