using System;
using Android.Graphics.Drawables.Shapes;
using Android.Widget;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.Util;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ObtaRo.MiniNavigator), typeof(ObtaRo.Android.MiniNavigatorRenderer))]

namespace ObtaRo.Android
{
    /// <summary>
    /// On native platforms, this updates the native control to reflect contents
    /// of the Xamarin control.
    /// </summary>
    public class MiniNavigatorRenderer : ViewRenderer
    {
        // Maps a element's atomic number to the element's View
        private System.Collections.Generic.Dictionary<int, global::Android.Views.View> ElementViewLookup
            = new System.Collections.Generic.Dictionary<int, global::Android.Views.View>();

        // When the user selects another element, this points to the previously selected element's view.
        // Then we can unhighlight it.
        private global::Android.Views.View CurrentlyHighlightedView = null;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            MiniNavigator element = (MiniNavigator)e.NewElement;

            if (element != null)
            {
                // Create the layout that everything will be placed in.
                RelativeLayout layout = new RelativeLayout(Context);
                SetNativeControl(layout);

                // The border is drawn once straight away with the shared default colour. Later
                // changes come through the event below.
                HandleChangeBorderColour(ElementExplorer.BorderColour);

                double outerWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)element.OurWidth, Context.Resources.DisplayMetrics);
                double outerHeight = TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)element.OurHeight, Context.Resources.DisplayMetrics);


                // The margin is a twentieth of the width on each side. With an outer width of 600
                // pixels that gives a 30 pixel margin and 540 pixels inside.
                double unit = Math.Round(outerWidth / 20);
                double innerWidth = outerWidth - 2 * unit;
                double spacing = Math.Round(outerWidth / 60);
                // Eighteen group columns share the inner width with 17 gaps. Using the numbers
                // above, the spacing is 10, so each cell is (540 − 170) / 18, about 20.6 pixels.
                float eachCellWidth = (float)((innerWidth - 17 * spacing) / PeriodicTableHelper.GroupMax);

                double innerHeight = outerHeight - 2 * unit;
                double spacingV = Math.Round(outerHeight / 60);
                // Nine rows fit vertically, the last two holding the separated lanthanide and
                // actinide series. Eight gaps sit between them.
                float eachCellHeight = (float)((innerHeight - 8 * spacingV) / PeriodicTableHelper.PeriodMax);

                foreach (int i in PeriodicTableHelper.Instance.getAllAtomicNumbers())
                {
                    float column = PeriodicTableHelper.Instance.getGroup(i) - 1;
                    float row = PeriodicTableHelper.Instance.getPeriod(i) - 1;

                    // These two atomic-number ranges get one extra vertical gap, which sets them
                    // apart from the main table.
                    float extraYMarginForLanthAct = (float)((i >= 58 && i <= 71) || (i >= 90 && i <= 103) ? spacingV : 0);

                    global::Android.Views.View element_view = new global::Android.Views.View(this.Context);
                    // Create the layout parameters.
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)eachCellWidth, (int)eachCellHeight);
                    layoutParams.LeftMargin = (int)(unit + column * (eachCellWidth + spacing));
                    layoutParams.TopMargin = (int)(unit + extraYMarginForLanthAct + row * (eachCellHeight + spacingV));
                    element_view.LayoutParameters = layoutParams;
                    element_view.SetBackgroundColor(MiniNavigator.NormalColour.ToAndroid());
                    layout.AddView(element_view);

                    // Add throws if the helper ever returns an atomic number twice.
                    ElementViewLookup.Add(i, element_view);
                }

                // When the selected element changes, update the highlight.
                HandleSelectElementChanged();
                element.SelectedElementChanged += HandleSelectElementChanged;

                // If the border colour changes, update the new border.
                element.ChangeBorderColour += HandleChangeBorderColour;
            }
        }

        private void HandleChangeBorderColour(Xamarin.Forms.Color borderColour)
        {
            setDrawable(borderColour);
        }


        /// <summary>
        /// Gives the MiniNavigator a border.
        /// </summary>
        /// http://stackoverflow.com/questions/5775049/create-rounded-corner-view-in-android
        private void setDrawable(Xamarin.Forms.Color borderColour)
        {
            float strokeWidth = 1 * (float)AppGeneral.Instance.Scale;
            // A radius of 0 gives square corners. RoundRectShape takes eight values, an x and y
            // radius for each corner.
            float outerRoundRectRadius = (float)0;

            global::Android.Graphics.Drawables.ShapeDrawable background = new IxneZo.CustomShapeDrawable(
                // Rectangle, rounded at 0 radius, used for both inner and outer
                new RoundRectShape(new float[] { outerRoundRectRadius, outerRoundRectRadius, outerRoundRectRadius, outerRoundRectRadius,
                    outerRoundRectRadius, outerRoundRectRadius, outerRoundRectRadius, outerRoundRectRadius }, /* Notice the
                    specificity of this 8-value array */ null, null),
                AppGeneral.PracticallyBlack.ToAndroid(),
                borderColour.ToAndroid(),
                strokeWidth);

            // Set into the Control.
            Control.SetBackgroundDrawable(background);
        }

        /// <summary>
        /// When we need to redraw the highlighted element.
        /// </summary>
        private void HandleSelectElementChanged()
        {
            // Unhighlight the previously highlighted element view. Skip if it's null, which is only true the first time it runs.
            if (CurrentlyHighlightedView != null)
            {
                CurrentlyHighlightedView.SetBackgroundColor(MiniNavigator.NormalColour.ToAndroid());
            }

            MiniNavigator element = (MiniNavigator)Element;
            // This throws if SelectedElement has no view in the lookup. The previous highlight has
            // already been cleared when that happens.
            CurrentlyHighlightedView = ElementViewLookup[element.SelectedElement];
            CurrentlyHighlightedView.SetBackgroundColor(MiniNavigator.SelectedColour.ToAndroid());
        }
    }
}
