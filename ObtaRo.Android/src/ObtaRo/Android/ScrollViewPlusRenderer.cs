/*
 * Renders ScrollViewPlus on Android with three additions: a ScrollTo request that scrolls just
 * enough to bring a given view into sight, a property-driven switch for scroll bar fading, and,
 * when TwoFingerEvents is set, detection of two-finger swipes that are reported to the element on
 * the main thread. Swipe tracking keeps its start and stop points in fields between touch events,
 * so it relies on getting a gesture's events in order. Every move event is also forwarded to the
 * element's OnMove, whether or not two-finger events are on.
 */
using System;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Math = System.Math;
using System.ComponentModel;
using Android.Widget;
using AndroidX.Core.Widget;

[assembly: ExportRenderer(typeof(ObtaRo.ScrollViewPlus), typeof(ObtaRo.Android.ScrollViewPlusRenderer))]

namespace ObtaRo.Android
{
    public class ScrollViewPlusRenderer : ScrollViewRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Setup runs each time a new element is attached.
            if (e.NewElement != null)
            {
                var scrollView = (ScrollViewPlus)Element;
                var nativeControl = this;

                // Called directly once, so the scroll bar setting takes effect before any change
                // event arrives.
                HandlePropertyChanged(this, new PropertyChangedEventArgs(ScrollViewPlus.ShowVerticalScrollBarProperty.PropertyName));
                nativeControl.SmoothScrollingEnabled = true;

                // The view scrolls only when the target lies outside the visible range. With
                // ScrollY 200 and height 500 the visible range is 200 to 700; a view at Y 650 with
                // height 100 ends at 750, so the view scrolls to 750 − 500 = 250 and the target's
                // bottom meets the bottom edge. A target above the range is aligned to the top
                // instead.
                scrollView.ScrollTo += (scrollV, view) =>
                {
                    float topOfElement = (float)view.Y;
                    float bottomOfElement = (float)(topOfElement + view.Height);

                    float topOfScrollView = nativeControl.ScrollY;
                    float bottomOfScrollView = topOfScrollView + nativeControl.Height;

                    if (topOfElement < topOfScrollView)
                    {
                        nativeControl.SmoothScrollTo(0, (int)topOfElement);
                    }

                    else if (bottomOfElement > bottomOfScrollView)
                    {
                        nativeControl.SmoothScrollTo(0, (int)(bottomOfElement - (bottomOfScrollView - topOfScrollView)));
                    }
                };

                scrollView.PropertyChanged += HandlePropertyChanged;
            }
        }

        /// <summary>
        /// mode is NONE until a multi-pointer event starts a swipe, and goes back to NONE when a
        /// pointer lifts or a single-pointer event arrives.
        /// </summary>
        private const int NONE = 0;
        private const int SWIPE = 1;

        private int mode = NONE;
        private float startY, stopY;
        private float startX, stopX;
        /// <summary>
        /// This is the minimum travel, in MotionEvent coordinate units, that counts as a swipe on
        /// either axis.
        /// </summary>
        private const int TRESHOLD = 100;

        public override bool OnInterceptTouchEvent(MotionEvent touch)
        {
            if ((Element != null) && ((ScrollViewPlus)Element).TwoFingerEvents)
            {
                // With two-finger events on, any event with two or more pointers is taken from the
                // child views so the gesture reaches OnTouchEvent here.
                return (touch.PointerCount >= 2 || base.OnInterceptTouchEvent(touch));
            }

            else
            {
                return(base.OnInterceptTouchEvent(touch));
            }
        }

        public override bool OnTouchEvent(MotionEvent touch) 
        {
            if (((touch.Action & MotionEventActions.Mask) == MotionEventActions.Move) && (Element != null))
            {
                ((ScrollViewPlus)Element).OnMove();
            }

            if ((Element != null) && ((ScrollViewPlus)Element).TwoFingerEvents)
            {
                ScrollViewPlus.TwoFinger direction = ScrollViewPlus.TwoFinger.None;
                bool retval = true;

                if (touch.PointerCount > 1)
                {
                    // A false retval stops the && below before base.OnTouchEvent, so the view does
                    // not scroll during a two-finger gesture.
                    retval = false;

                    // The start point is taken from the first multi-touch event seen while no
                    // swipe is in progress; the stop point starts there too.
                    if (mode == NONE)
                    {
                        mode = SWIPE;

                        startY = touch.GetY();
                        startX = touch.GetX();
                        stopY = startY;
                        stopX = startX;
                    }

                    var action = (touch.Action & MotionEventActions.Mask);

                    switch (action)
                    {
                        case MotionEventActions.Move:

                            if (mode == SWIPE)
                            {
                                // GetX and GetY read the first pointer's position.
                                stopY = touch.GetY();
                                stopX = touch.GetX();
                            }

                            break;

                        case MotionEventActions.PointerUp:

                            mode = NONE;

                            // stopY and stopX follow the move events, so a gesture without moves
                            // travels nowhere.
                            if (Math.Abs(startY - stopY) > TRESHOLD)
                            {
                                if (startY > stopY)
                                {
                                    direction = ScrollViewPlus.TwoFinger.Up;
                                }

                                else
                                {
                                    direction = ScrollViewPlus.TwoFinger.Down;
                                }
                            }

                            // The horizontal test runs after the vertical one, so when both axes
                            // pass the threshold the horizontal direction wins. From (300, 800) to
                            // (320, 600) the touch moves 200 up and 20 across, which gives Up.
                            if (Math.Abs(startX - stopX) > TRESHOLD)
                            {
                                if (startX > stopX)
                                {
                                    direction = ScrollViewPlus.TwoFinger.Left;
                                }

                                else
                                {
                                    direction = ScrollViewPlus.TwoFinger.Right;
                                }
                            }

                            break;
                    }

                    if (direction != ScrollViewPlus.TwoFinger.None)
                    {
                        if (Element != null)
                        {
                            // The element is notified on the main thread, and exceptions from its
                            // handler are logged, not rethrown.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    ((ScrollViewPlus)Element).OnTwoFingerSwipe(direction);
                                }

                                catch (System.Exception)
                                {
                                    AppGeneral.ConsoleOutS("Exception in Scroll view plus");
                                }
                            });
                        }
                    }
                }

                else
                {
                    // Any single-pointer event ends a swipe in progress.
                    mode = NONE;
                }

                return retval && base.OnTouchEvent(touch);
            }

            else
            {
                return(base.OnTouchEvent(touch));
            }
        }

        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((Element == null) || (this == null))
            {
                return;
            }

            var scrollViewPlus = (ScrollViewPlus)Element;

            if (e.PropertyName == ScrollViewPlus.ShowVerticalScrollBarProperty.PropertyName)
            {
                // Fading is disabled when the bar is meant to be shown, so it stays visible;
                // otherwise it fades out.
                ScrollbarFadingEnabled = !scrollViewPlus.ShowVerticalScrollBar;
            }
        }
    }
}
