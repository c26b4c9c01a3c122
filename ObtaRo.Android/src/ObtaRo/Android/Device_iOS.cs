using Xamarin.Forms;

namespace ObtaRo.Android
{
}
