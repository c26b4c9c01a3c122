/*
 * Defines a view type with a bindable border colour that defaults to Color.Default, plus a fixed
 * size constant given as a percentage.
 */
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
    public class Metalloid : View
    {

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<Metalloid, Color>(p => p.BorderColour, Color.Default);
        public const float Size = 3; // Percentage

        public Color BorderColour
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
    }
}
