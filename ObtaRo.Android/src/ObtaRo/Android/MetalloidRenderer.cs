/*
 * Renders a Metalloid element as a plain Android view whose background is a rounded-rectangle
 * border in the element's BorderColour. OnElementChanged creates the native view and then replays
 * a border-color change so the initial color is drawn. Later changes to that property rebuild the
 * drawable.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ObtaRo;
using ObtaRo.Android;

using Android.Content;
using Android.Widget;
using Android.Webkit;
using Android.Views;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Graphics.Drawables;

//Specific for Android
using Android.Net;
using IxneZo;

[assembly: ExportRenderer(typeof(ObtaRo.Metalloid), typeof(ObtaRo.Android.MetalloidRenderer))]

namespace ObtaRo.Android
{
	public class MetalloidRenderer: ViewRenderer
    {
		public MetalloidRenderer()
		{
		}
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

			if (e.NewElement != null)
			{
				// The native view has to exist before the property handler runs, because the
				// handler returns early while Control is null.
				SetNativeControl(new global::Android.Views.View(Context));
				var element = (Metalloid)Element;
				OnElementPropertyChanged(element, new System.ComponentModel.PropertyChangedEventArgs(Metalloid.BorderColorProperty.PropertyName));
			}
        }

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (Element == null || Control == null)
			{
				return;
			}

			if (e.PropertyName == LabelPlus.BorderColorProperty.PropertyName)
			{
				var element = (Metalloid)Element;

				// Eight radii, one x/y pair per corner, round each corner by 3 pixels. The null
				// inner shapes give a solid rounded rectangle rather than a ring.
				var shape = new global::Android.Graphics.Drawables.Shapes.RoundRectShape(new float[] { 3, 3, 3, 3, 3, 3, 3, 3 }, null, null);
				// Built from the shape, a fully transparent ARGB color, the element's BorderColour
				// converted to an Android color, and 3f.
				var border = new CustomShapeDrawable(shape, global::Android.Graphics.Color.Argb(0, 0, 0, 0), element.BorderColour.ToAndroid(), 3f);

				Control.SetBackgroundDrawable(border);
			}
		}
    }
}
