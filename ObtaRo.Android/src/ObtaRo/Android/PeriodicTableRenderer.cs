/*
 * Turns Android touches on the periodic table view into two callbacks on the PeriodicTable
 * element: OnTouched for presses and drags, and OnDoubleTapped when two presses land within max
 * milliseconds. Coordinates are converted from pixels to density-independent units before being
 * passed on.
 */
using System;
using Android.Media;
using ObtaRo;
using ObtaRo.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using ALayoutChangeEventArgs = Android.Views.View.LayoutChangeEventArgs;
using Android.Util;
using Java.Lang;

[assembly: ExportRenderer(typeof(ObtaRo.PeriodicTable), typeof(ObtaRo.Android.PeriodicTableRenderer))]

namespace ObtaRo.Android
{
    public class PeriodicTableRenderer : VisualElementRenderer<AbsoluteLayout>
    {
        /// <summary>
        /// Counts presses toward a double tap, while start holds the time in milliseconds of the
        /// first press of the pair.
        /// </summary>
        private int clickCount = 0;
        private long start;
        private const long max = 300L;

        public override bool OnTouchEvent(global::Android.Views.MotionEvent e)
        {
            var ddc = false;
            // A first press older than max milliseconds no longer counts, so the next Down starts
            // a new pair.
            if ((Java.Lang.JavaSystem.CurrentTimeMillis() - start) > max)
            {
                clickCount = 0;
            }
            if (e.Action == global::Android.Views.MotionEventActions.Down)
            {
                clickCount++;
                if (clickCount == 1)
                {
                    start = Java.Lang.JavaSystem.CurrentTimeMillis();
                }
                else if (clickCount == 2)
                {
                    if ((Java.Lang.JavaSystem.CurrentTimeMillis() - start) < max)
                    {
                        ddc = true;
                    }
                    clickCount = 0;
                }
            }

            var periodTable = (PeriodicTable)Element;
            var metrics = Resources.DisplayMetrics;

            if (e.Action == global::Android.Views.MotionEventActions.Down || e.Action == global::Android.Views.MotionEventActions.Move)
            {
                // The second press of a double tap is not also reported as a touch.
                if (!ddc)
                {
                    // Dividing by DensityDpi/160 gives density-independent units: at 480 dpi the
                    // factor is 3, so x = 300 px becomes 100.
                    periodTable.OnTouched(new Point(e.GetX() / ((int)metrics.DensityDpi / 160f), e.GetY() / ((int)metrics.DensityDpi / 160f)));
                }
            }

            if (ddc)
            {
                periodTable.OnDoubleTapped(new Point(e.GetX() / ((int)metrics.DensityDpi / 160f), e.GetY() / ((int)metrics.DensityDpi / 160f)));
            }

            // Returning true consumes every event, so the view keeps getting the Move events that
            // follow a Down.
            return true;
        }

    }
}
