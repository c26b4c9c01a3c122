/*
 * Returns the fixed Android resource URL that serves as the base URL.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace ObtaRo.Android
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_res/";
        }
    }
}
