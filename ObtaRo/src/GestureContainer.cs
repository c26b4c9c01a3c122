using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// Holds the picture in PictureViewer.
	/// </summary>
	public class GestureContainer : ContentView
	{
	}
}
