/*
 * A view that carries a video's full URL and its ID, both set at construction.
 */
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	public class Video : View
	{
		public string YouTubeID;
		public string YouTubeUrl;
		public Video(string url, string id)
		{
			YouTubeUrl = url;
			YouTubeID = id;
		}
	}
}
