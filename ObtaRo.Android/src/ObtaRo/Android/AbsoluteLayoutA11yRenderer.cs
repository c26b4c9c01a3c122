using System;
using ObtaRo.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using ObtaRo;
using System.ComponentModel;

[assembly: ExportRenderer(typeof(ObtaRo.AbsoluteLayoutA11y), typeof(ObtaRo.Android.AbsoluteLayoutA11yRenderer))]

namespace ObtaRo.Android
{
	/// <summary>
	/// Lets the A11yEnabled property decide whether the layout and everything inside it is visible
	/// to accessibility services.
	/// </summary>
	public class AbsoluteLayoutA11yRenderer: ViewRenderer<AbsoluteLayout,global::Android.Widget.AbsoluteLayout>
	{
		public AbsoluteLayoutA11yRenderer()
		{
		}


		protected override void OnElementChanged(ElementChangedEventArgs<AbsoluteLayout> e)
		{
			base.OnElementChanged(e);

			try
			{
				ImportantForAccessibility = global::Android.Views.ImportantForAccessibility.Yes;
			}
			catch (Exception ex)
			{
			}

			// Applies the property's current value to each new element.
			if (e.NewElement != null)
			{
				OnElementPropertyChanged(this, new PropertyChangedEventArgs(AbsoluteLayoutA11y.A11yEnabledProperty.PropertyName));
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == AbsoluteLayoutA11y.A11yEnabledProperty.PropertyName)
			{
				//Only set it as importantforaccessibility=no if not a11yEnabled. We do not want
				//to set it to important for accessibility..when it is not a11yEnabled, since this 
				//may confuse a11y service
				try
				{
					// NoHideDescendants hides this layout's whole subtree, not just the layout
					// itself.
					ImportantForAccessibility = ((AbsoluteLayoutA11y)Element).A11yEnabled ? global::Android.Views.ImportantForAccessibility.Yes : global::Android.Views.ImportantForAccessibility.NoHideDescendants;
				}
				catch (Exception ex)
				{
				}
			}
		}
	}
}
