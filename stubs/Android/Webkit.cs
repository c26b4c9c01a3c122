// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls. The web view shows
// nothing; it keeps what it was asked to load.
using Android.Content;

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public class PluginState : Java.Lang.Object
		{
			public static PluginState On { get; } = new PluginState ();
		}

		public void SetPluginState (PluginState state) { }

		public bool JavaScriptEnabled { get; set; }
		public bool UseWideViewPort { get; set; }
		public bool LoadWithOverviewMode { get; set; }
	}

	public class WebChromeClient : Java.Lang.Object
	{
	}

	public class WebView : Android.Views.ViewGroup
	{
		public WebView (Context context) : base (context) { }

		public WebSettings Settings { get; } = new WebSettings ();

		/// <summary>Stand-in: the HTML or address last loaded.</summary>
		public string Html { get; private set; }
		public string Url { get; private set; }

		public void LoadData (string data, string mimeType, string encoding) => Html = data;

		public void LoadDataWithBaseURL (string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Html = data;

		public void LoadUrl (string url) => Url = url;

		public void SetWebChromeClient (WebChromeClient client) { }
	}
}
