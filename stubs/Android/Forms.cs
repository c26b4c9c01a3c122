// Stand-in for Xamarin.Forms.Platform.Android (no Android on this machine): Forms.Init and the
// platform services that the real Forms core asks of a device, on the stand-in's UI loop.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer (typeof (Xamarin.Forms.Label), typeof (LabelRenderer))]
[assembly: Xamarin.Forms.ExportRenderer (typeof (Xamarin.Forms.Button), typeof (ButtonRenderer))]
[assembly: Xamarin.Forms.ExportRenderer (typeof (Xamarin.Forms.ScrollView), typeof (ScrollViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer (typeof (Xamarin.Forms.WebView), typeof (WebViewRenderer))]

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute (Type handler, Type target) : base (handler, target) { }
	}

	public static class Forms
	{
		public static Android.Content.Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		public static void Init (Android.Content.Context activity, Android.OS.Bundle bundle)
		{
			Host.OnFormsInit ();
			Context = activity;
			var dm = activity.Resources.DisplayMetrics;
			Device.PlatformServices = new PlatformServices ();
			Device.Info = new Info ();
			Device.SetIdiom (Math.Min (dm.WidthPixels, dm.HeightPixels) / dm.Density >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, SystemResources> ();
			// Only ExportRenderer attributes are registered here. The real Forms.Init also
			// registers cell and image-source handler attributes.
			Registrar.RegisterAll (new [] { typeof (ExportRendererAttribute) });
			// The app's [assembly: Dependency] services, as the platform registers them.
			var register = typeof (DependencyService).GetMethods ().First (m => m.Name == "Register" && m.GetGenericArguments ().Length == 1 && m.GetParameters ().Length == 0);
			foreach (var a in activity.GetType ().Assembly.GetCustomAttributesData ().Where (a => a.AttributeType == typeof (DependencyAttribute)))
				register.MakeGenericMethod ((Type)a.ConstructorArguments [0].Value).Invoke (null, null);
			IsInitialized = true;
		}

		class Info : DeviceInfo
		{
			static Android.Util.DisplayMetrics Dm => Context.Resources.DisplayMetrics;
			public override Size PixelScreenSize => new Size (Dm.WidthPixels, Dm.HeightPixels);
			public override Size ScaledScreenSize => new Size (Dm.WidthPixels / Dm.Density, Dm.HeightPixels / Dm.Density);
			public override double ScalingFactor => Dm.Density;
		}

		class SystemResources : ISystemResourcesProvider
		{
			/// <summary>
			/// An empty dictionary is returned, so the device styles that Android Forms supplies
			/// (body, title and caption text styles, for example) are missing here.
			/// </summary>
			public IResourceDictionary GetSystemResources () => new ResourceDictionary ();
		}

		/// <summary>Animation ticks every 16 ms of the loop's clock while Forms wants them.</summary>
		class LoopTicker : Ticker
		{
			int generation;
			bool on;

			protected override void EnableTimer ()
			{
				int gen = ++generation;
				on = true;
				long last = UiLoop.Main.Now;
				UiLoop.Main.StartTimer (TimeSpan.FromMilliseconds (16), () => {
					if (!on || gen != generation)
						return false;
					long now = UiLoop.Main.Now;
					SendSignals (now - last);
					last = now;
					return on && gen == generation;
				}, persistent: true);
			}

			protected override void DisableTimer () => on = false;
		}

		class PlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired => !UiLoop.Main.IsOnLoopThread;

			public string RuntimePlatform => Device.Android;

			/// <summary>
			/// This is fixed at Light, while Android Forms reads the theme from the system's
			/// night-mode setting.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread (Action action) => UiLoop.Main.Post (action);

			public Ticker CreateTicker () => new LoopTicker ();

			public Assembly [] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();

			public string GetHash (string input) => GetMD5Hash (input);

			public string GetMD5Hash (string input) => Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (input))).ToLowerInvariant ();

			public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size) {
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 12;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Title: return 24;
				case NamedSize.Caption: return 12;
				default: return 14;
				}
			}

			public Color GetNamedColor (string name) => Color.Default;

			/// <summary>Text views: width from the text length and font size, wrapped to the width given; others: nothing.</summary>
			public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
			{
				string text = null;
				double size = 14;
				switch (view) {
				case Label l: text = l.Text ?? l.FormattedText?.ToString (); size = l.FontSize; break;
				case Button b: text = b.Text; size = b.FontSize; break;
				case Entry e: text = e.Text ?? e.Placeholder ?? ""; size = e.FontSize; break;
				case Editor e: text = e.Text ?? ""; size = e.FontSize; break;
				case SearchBar s: text = s.Text ?? s.Placeholder ?? ""; size = s.FontSize; break;
				}
				if (text == null)
					return new SizeRequest (Size.Zero);
				// Worked example: 20 characters at size 10 give w = 110. With a width of 50 that
				// wraps to ceil(110 / 50) = 3 rows, so the size is 50 wide and 3 × 12 = 36 high.
				double charWidth = size * 0.55, lineHeight = size * 1.2, width = 0;
				int rows = 0;
				foreach (var line in text.Split ('\n')) {
					double w = line.Length * charWidth;
					int n = double.IsInfinity (widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max (1, (int)Math.Ceiling (w / widthConstraint));
					width = Math.Max (width, n > 1 ? widthConstraint : w);
					rows += n;
				}
				return new SizeRequest (new Size (width, rows * lineHeight));
			}

			public Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken) => new HttpClient ().GetStreamAsync (uri, cancellationToken);

			public IIsolatedStorageFile GetUserStoreForApplication () => new IsolatedStore ();

			/// <summary>
			/// The URI is only recorded and printed, and nothing is opened, whereas Android starts
			/// a view activity such as a browser.
			/// </summary>
			public void OpenUriAction (Uri uri)
			{
				Host.OpenedUris.Add (uri);
				Console.WriteLine ("[android] open uri: " + uri);
			}

			public void StartTimer (TimeSpan interval, Func<bool> callback) => UiLoop.Main.StartTimer (interval, callback);

			public void QuitApplication () => UiLoop.Main.Quit ();
		}

		/// <summary>The app's isolated storage (UriImageSource's cache): a folder in the app's files folder, as on a device.</summary>
		class IsolatedStore : IIsolatedStorageFile
		{
			static string Full (string path) =>
				Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), ".isolated-storage", path);

			public Task CreateDirectoryAsync (string path)
			{
				Directory.CreateDirectory (Full (path));
				return Task.CompletedTask;
			}

			public Task<bool> GetDirectoryExistsAsync (string path) => Task.FromResult (Directory.Exists (Full (path)));

			public Task<bool> GetFileExistsAsync (string path) => Task.FromResult (File.Exists (Full (path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync (string path) => Task.FromResult (new DateTimeOffset (File.GetLastWriteTimeUtc (Full (path))));

			public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access) => OpenFileAsync (path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access, FileShare share)
			{
				Directory.CreateDirectory (Path.GetDirectoryName (Full (path)));
				return Task.FromResult<Stream> (new FileStream (Full (path), mode, access, share));
			}
		}
	}
}
