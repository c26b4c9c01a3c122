/*
 * Holds app-wide state behind one instance that Intialise creates once. That state covers screen
 * size normalised to landscape, device type, font scale, alpha and animation flags, network status
 * and a stack of back-button handlers. The constructor loads the bond list from the database into
 * the static AllBonds, so the data connection must be usable before Intialise runs. FontSize reads
 * Instance without a null check, so it needs Intialise to have run first. Static helpers convert
 * temperatures with clamping at absolute zero, escape non-ASCII text, and rewrite image file names
 * into thumbnail or resized variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SolteLin;
using GC_XamarinLib;

namespace ObtaRo
{
	public class AppGeneral
	{
		public enum DeviceType { Tablet = 0, Phone = 1 };
		public enum ImageSize { Small, Medium, Original };
		public enum ThumbImageSize { Low, Medium, High };

		public static Color HomeBackgroundGrey = Color.FromHex ("213335");
		public static Color ButtonSelected = Color.FromHex ("667173");
		public static Color PracticallyBlack = Color.FromHex ("131b1d");
		public static Color ButtonBackgroundGrey = Color.FromHex ("1b292a");
		public static Color HomePageInfoBackground = Color.FromHex ("151f21");
		public static Color GridTableEvenRowBackground = Color.FromHex ("2c3b3e");
		public static Color GridTableOddRowBackground = Color.FromHex ("223134");
		public static Color GridTableSelectedRowBackground = Color.FromHex ("331080");
		public static Color GridTableHeadingsBackground = Color.FromHex ("172224");
		public static Color GridTableDividerColour = Color.Gray.MultiplyAlpha (0.5);
		public static Color White = Color.FromHex ("FFFFFF");


		public const double TabletButton = 43;
		public const double PhoneButton = 30;

		public double FontScale { get; protected set; } = 1;
		public bool AnimationsOn { get; protected set; } = true;
		public bool AlphaOn { get; protected set; } = true;
		/// <summary>
		/// Stack of back-button handlers: OnBackPressed runs and removes the most recently added
		/// non-null entry.
		/// </summary>
		public List<System.Action> BackActionList = new List<System.Action>();


		private static AppGeneral instance = null;

		private double width;
		private double height;


		private DeviceType device;
		private string version;

		public static Dictionary<int, ElementSummary> ElementSummaries = new Dictionary<int, ElementSummary>();
		public static List<Bond> AllBonds = new List<Bond>();

		public int UsableWidth { get; set; }
		public int UsableHeight { get; set; }
		public double Scale { get; set; }

		int AnimationPerformanceCount;

		AppGeneral(DeviceType type,double width, double height, string version, IAppGeneral osSpecific, double fontScale, bool networkStatus)
		{
			this.device = type;

			// Width is always the longer side and height the shorter, whatever orientation is
			// passed in: 768 by 1024 becomes width 1024, height 768.
			this.width = Math.Max (width, height);
			this.height = Math.Min (width, height);

			UsableWidth  = (int)(this.width);
			UsableHeight = (int)(this.height);

			this.version = version;

			// OnPlatform takes the iOS, Android and Windows Phone values in that order, so alpha
			// is off only for an Android phone.
			AlphaOn = (type == DeviceType.Tablet || Xamarin.Forms.Device.OnPlatform<bool> (true, false, true));

			// Animations start enabled only on iOS; DetermineAnimationPerformance can later switch
			// them on or off on any platform.
			AnimationsOn = (Xamarin.Forms.Device.OS == TargetPlatform.iOS);

			this.OSSpecific = osSpecific;
			this.FontScale = fontScale;



			Scale = 1;

			NetworkStatus = networkStatus;
			// parseAllBonds is public and appends to the static list without clearing it, so each
			// further call adds the bonds again.
			parseAllBonds ();

			if (Xamarin.Forms.Device.OS == TargetPlatform.Android) {
				StopAlpha = true;
			}
		}

		public bool OnBackPressed()
		{
			// Walks from newest to oldest; null entries are skipped and stay in the list.
			// Returning right after Remove stops the enumeration before it can run over the
			// changed list.
			foreach (var elem in FastReverse (BackActionList)) {
				if (elem != null) {
					elem ();
					BackActionList.Remove (elem);
					return false;
				}
			}

			return true;
		}

		public void ClearBackActionList()
		{
			if (BackActionList != null) {
				BackActionList.Clear ();
			}
		}

		/// <summary>
		/// Yields by index from the end, so no reversed copy is made; the list must not change
		/// while the enumeration continues.
		/// </summary>
		IEnumerable<T> FastReverse<T>(IList<T> items)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				yield return items[i];
			}
		}

		public bool NetworkStatus{get;private set;}
		public event Action<bool> NetworkStatusEvent;

		public void OnNetworkStatusChange(bool status)
		{
			// Repeated reports of the same status are ignored, so handlers fire only when the
			// value actually changes.
			if (status != NetworkStatus) {
				NetworkStatus = status;
				if (NetworkStatusEvent != null) {
					NetworkStatusEvent (status);
				}
			}
		}


		public void parseAllBonds()
		{



			var sqlQuery = "SELECT * FROM bonds";

			// Only the first row returned is read, because the break at the end of the loop body
			// leaves after it. That row's body column is cast to a JSON array of bond objects.
			foreach (var bonds in TorratiaData.Instance ().Connection().Query<Bonds> (sqlQuery)) 
			{
				var bondsList = (JArray)JsonConvert.DeserializeObject (bonds.body);

				foreach (var obj in bondsList) 
				{
					var temp = (JObject)obj;
					var bond = new Bond ();

					foreach (var pair in temp) 
					{
						var key = pair.Key;

						switch (key) 
						{
						case "element1":
							// element1 and element2 are read as JSON strings and parsed with
							// float.Parse, which follows the current culture and throws on
							// non-numeric text. Keys not listed in the switch are ignored.
							bond.element1 = float.Parse ((string)pair.Value);
							break;
						case "element2":
							bond.element2 = float.Parse ((string)pair.Value);
							break;
						case "e_x_y":
							bond.e_x_y = (float)pair.Value;
							break;
						case "e_x_y_pres":
							bond.e_x_y_pres = (string)pair.Value;
							break;
						case "compound_used":
							bond.compound_used = (string)pair.Value;
							break;
						case "bond":
							bond.bond = (string)pair.Value;
							break;
						}
					}

					AllBonds.Add (bond);
				}

				break;
			}


			// Sorts ascending by e_x_y; equal values compare as 0, and List.Sort does not keep
			// their original order.
			AllBonds.Sort (delegate(Bond x, Bond y) 
				{
					if (x.e_x_y == y.e_x_y) return 0;
					else if (x.e_x_y > y.e_x_y) return 1;
					else return -1;
				}
			);
		}





		public static string negativeNumber(int number)
		{
			return negativeNumber(number.ToString ());
		}

		public static string negativeNumber(double number)
		{
			return negativeNumber(number.ToString ());
		}

		public static string negativeNumber(string number)
		{
			// Swaps each ASCII hyphen for an en dash, so -5 displays as –5.
			return number.Replace ("-", "–");
		}

		public static double FontSize(double size)
		{
			return size * AppGeneral.Instance.FontScale;
		}

		public void ConsoleOut(string str)
		{
			if (OSSpecific != null) {
				OSSpecific.ConsoleOut (str);
			}
		}

		public static void ConsoleOutS(string str)
		{
			// Checks the field directly, so logging before Intialise is dropped instead of
			// dereferencing null.
			if (AppGeneral.instance != null) {
				AppGeneral.Instance.ConsoleOut (str);
			}
		}

		public static void Intialise(DeviceType type, double width, double height, string version, IAppGeneral osSpecific, double fontScale = 1.0, bool networkAvailable = true)
		{

			if (instance == null) {
				instance = new AppGeneral (type, width, height,version, osSpecific, fontScale, networkAvailable);
			}

		}

		public DeviceType Device
		{
			get{ return this.device; }
		}

		public double Width
		{
			get{ return this.width; }
		}

		public double Height
		{
			get{ return this.height; }
		}

		public string Version
		{
			get{ return this.version; }
		}

		public bool StopAlpha
		{
			get;
			private set;
		}

		private IAppGeneral OSSpecific
		{
			get;
			set;
		}

		public static AppGeneral Instance
		{
			get{ return AppGeneral.instance; }
		}

		public static double CelsiusToKelvin(double celsius)
		{
			// Results below absolute zero are clamped: -300 °C gives 0 K.
			return Math.Max (0.0, celsius + 273.15);
		}

		public static double KelvinToCelsius(double kelvin)
		{
			return Math.Max (-273.15, kelvin - 273.15);
		}

		public static double KelvinToFahrenheit(double kelvin)
		{
			double temp = KelvinToCelsius (kelvin);
			// 0 K gives -273.15 °C and then -459.67 °F, which is exactly the clamp floor.
			return Math.Max (-459.67, (temp * (9.0 / 5.0)) + 32.0);
		}

		public static double FahrenheitToKelvin(double f)
		{
			// -500 °F gives about -295.56 °C, which CelsiusToKelvin clamps to 0 K.
			double temp = ((f - 32) * (5.0 / 9.0));
			return Math.Max (-273.15, CelsiusToKelvin (temp));
		}

		public static double TopIndent
		{
			get{ return 10; }
		}

		public static string EncodeNonAsciiCharacters(string value)
		{
			var builder = new StringBuilder ();
			foreach (char c in value) {
				if (c > 127) {
					string encodedValue = "\\u" + ((int)c).ToString ("x4");
					builder.Append (encodedValue);
				} else {
					builder.Append (c);
				}
			}
			return builder.ToString ();
		}

		public static string DecodeEncodedNonAsciiCharacters(string value)
		{
			// The pattern accepts any four letters or digits, so an escape containing non-hex
			// letters makes int.Parse throw a FormatException. Text that already looked like an
			// escape before encoding is decoded too.
			return Regex.Replace(
				value,
				@"\\u(?<Value>[a-zA-Z0-9]{4})",
				m => {
					return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
				});
		}

		static string ThumbImageSizeToString (ThumbImageSize size)
		{
			// Low, Medium and High map to l, m and h.
			return size.ToString ().Substring (0, 1).ToLower ();
		}

		static string ImageSizeToString(ImageSize Size)
		{
			if (Size == ImageSize.Small) {
				return "1K";
			} else if (Size == ImageSize.Medium) {
				return "2K";
			} else {
				return "f";
			}
		}

		public static string LocalThumbImageFromURL(string image, ThumbImageSize size = ThumbImageSize.Medium)
		{

			if (string.IsNullOrWhiteSpace(image)) return null;

			// Keeps only the last path segment, drops its last three underscore pieces and adds
			// the size letter: dir/abc_12_x_y_z.jpg with Medium gives abc_12_m.jpg. With fewer
			// than four pieces nothing is kept, and the result is just m.jpg.
			var parts = image.Split ('/');
			var end = parts [parts.Length - 1];
			parts = end.Split ('_');
			end = "";
			for (int i = 0; i < (parts.Length - 3); i++) {
				end += parts [i] + "_";
			}
			end += AppGeneral.ThumbImageSizeToString (size) + ".jpg";

			string local = DependencyService.Get<IHttpDownload> ().GetImageUrl (end);
			if (local != null) {
				return local;
			} else {
				return end;
			}
		}

		public static string ResizedImageURL(string image, ImageSize size = ImageSize.Original)
		{

			if (string.IsNullOrWhiteSpace(image)) return null;

			// Keeps the directory, drops the last underscore piece of the file name and adds the
			// size code: img/abc_12_f.jpg with Medium gives img/abc_12_2K.jpg. Without any slash
			// the directory is empty, and the result starts with a slash.
			var parts = image.Split ('/');
			var end = parts [parts.Length - 1];
			string start = string.Join ("/", parts, 0, parts.Length - 1);

			parts = end.Split ('_');
			end = "";
			for (int i = 0; i < (parts.Length - 1); i++) {
				end += parts [i] + "_";
			}
			end += AppGeneral.ImageSizeToString (size) + ".jpg";

			return start + "/" + end;
		}

		public async void DetermineAnimationPerformance( RelativeLayout top)
		{
			// Being async void, this cannot be awaited, and its exceptions never reach the caller.
			// The test starts only after the 17 second wait.
			await System.Threading.Tasks.Task.Delay (17000);

			var test = new RelativeLayout { BackgroundColor = Color.Black.MultiplyAlpha(0.001)};

			top.Children.Add (test, Constraint.Constant (0),Constraint.Constant (0),
				RelativeConstraint.layout_match_parent_width(),
				RelativeConstraint.layout_match_parent_height());
			AnimationPerformanceCount = 0;

			// Asks for 16 ms ticks over 200 ms, about 12 callbacks. Fewer than 10 callbacks turn
			// animations off, and 10 or more turn them on. The test layer is removed when the
			// animation finishes.
			test.Animate ("Test", new Animation(x=>{test.Opacity = x ; AnimationPerformanceCount++;  }, 0, 1, Easing.Linear), 16, 200, null, (x, y) =>{

				AnimationsOn = (AnimationPerformanceCount >= 10);
				top.Children.Remove (test);
			}, null); 

		}

	}

}
