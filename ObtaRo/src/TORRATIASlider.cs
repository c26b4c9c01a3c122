/*
 * A Slider that keeps the device type it was created with in a public field.
 */
using Xamarin.Forms;

namespace ObtaRo
{
	public class TORRATIASlider : Slider
	{
		public AppGeneral.DeviceType DeviceType;

		public TORRATIASlider (AppGeneral.DeviceType deviceType)
		{
			DeviceType = deviceType;
		}
	}
}
