/*
 * A scroll view that stops scrolling while a second finger is down. From the second pointer's
 * press until a pointer is lifted, it records that finger's horizontal position and consumes the
 * touch events instead of passing them to the base ScrollView.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Platform.Android;

using Android.Widget;
using Android.Content;
using Android.Views;

namespace ObtaRo.Android
{
    public class SwipeScroll : global::Android.Widget.ScrollView
    {
        private const int NONE = 0;
        private const int SWIPE = 1;
        /// <summary>
        /// Either NONE or SWIPE. SWIPE lasts from a PointerDown to the next PointerUp.
        /// </summary>
        private int mode;
        private float startX;
        private float stopX;
        private const int TRESHOLD = 100;

        public SwipeScroll(Context ctxt) : base(ctxt)
        {
        }

        public override bool OnTouchEvent(MotionEvent touch)
        {
            switch (touch.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.PointerDown:
                    //will intercept any scrolling
                    mode = SWIPE;
                    // Reads the pointer at index 1, which is the second of the active pointers.
                    startX = touch.GetX(1);
                    break;
                case MotionEventActions.PointerUp:
                    mode = NONE;
                    break;
                case MotionEventActions.Move:
                    if (mode == SWIPE)
                    {
                        stopX = touch.GetX(1);
                    }

                    break;
                default:
                    break;
            }

            // Events are consumed during a two-finger swipe; otherwise the base view scrolls.
            return mode == SWIPE || base.OnTouchEvent(touch);
        }
    }

}
