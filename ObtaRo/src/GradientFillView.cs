/*
 * Declares a View subclass that adds no members or drawing.
 */
using Xamarin.Forms;

namespace ObtaRo
{
	public class GradientFillView  : View
	{
		public GradientFillView ()
		{
		}
	}
}
