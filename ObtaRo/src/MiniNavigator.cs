/*
 * Holds a navigator's fixed size and selected element number, and passes selection and
 * border-colour changes to subscribers through events; it draws nothing itself.
 */
using System;
using GC_XamarinLib;
using Xamarin.Forms;

namespace ObtaRo
{
	public class MiniNavigator : View
	{
		public double OurWidth { get; private set; }
		public double OurHeight { get; private set; }
		public int SelectedElement
		{
			get; private set;
		}
		public event System.Action SelectedElementChanged;
		public MiniNavigator(double ourWidth, double ourHeight, int initialElement)
		{
			OurWidth = ourWidth; OurHeight = ourHeight; SelectedElement = initialElement;
		}
		/// <summary>
		/// The event carries no argument, so handlers read SelectedElement, which is already
		/// updated.
		/// </summary>
		public void OnSelectElement(int atomicNumber)
		{
			SelectedElement = atomicNumber;
			if (SelectedElementChanged != null) SelectedElementChanged();
		}
		public static Color NormalColour = AppGeneral.ButtonBackgroundGrey;
		public static Color SelectedColour = Color.White;
		public event Action<Color> ChangeBorderColour;
		/// <summary>
		/// Nothing is stored; the colour only reaches current subscribers.
		/// </summary>
		public void SetBorderColour(Color colour)
		{
			if (ChangeBorderColour != null) ChangeBorderColour(colour);
		}
	}
}
