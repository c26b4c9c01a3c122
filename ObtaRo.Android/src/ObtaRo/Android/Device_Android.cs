using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ObtaRo.Android.BaseUrl_Android))]

namespace ObtaRo.Android
{
}
