using System;
using Xamarin.Forms;

namespace ObtaRo
{
    /// <summary>
    /// Extra methods to help with scrollview
    /// </summary>
    public class ScrollViewPlus : ScrollView
    {
        public static readonly BindableProperty ShowVerticalScrollBarProperty = 
            BindableProperty.Create<ScrollViewPlus, bool>(p => p.ShowVerticalScrollBar, false);

        public bool ShowVerticalScrollBar
		{
            get { return (bool)GetValue(ShowVerticalScrollBarProperty); }
            set { SetValue(ShowVerticalScrollBarProperty, value); }
		}

        /// <summary>The scroll to event.
        /// Origin: Scrollview, Target: view to scroll to to make visible
        /// </summary>
        public event Action<ScrollViewPlus, View> ScrollTo;

        /// <summary>
        /// Events for Two Finger interaction
        /// </summary>
        public event Action Move;
        /// <summary>
        /// Reports the direction only; None is available for a gesture with no clear direction.
        /// </summary>
        public event Action<TwoFinger> TwoFingerSwipe;

        /// <summary>
        /// Lets the native code know whether to look for two-finger gestures at all; defaults to
        /// off.
        /// </summary>
        public bool TwoFingerEvents { get; set; } = false;

        /// <summary>
        /// Used to indicate the movement that the client should be talking about with the two finger event
        /// </summary>
        public enum TwoFinger
        {
            None,
            Left,
            Right,
            Up,
            Down
        }

        /// <summary>
        /// Request the scrollview to scroll to make this view visible
        /// </summary>
        /// <param name="view"></param>
        public void ScrollToShow(View view)
        {
            // Nothing happens unless a handler, usually on the native side, is listening.
            if(ScrollTo != null)
            {
                ScrollTo(this, view);
            }
        }

        /// <summary>
        /// Called by the native code when the view is moved
        /// </summary>
        public void OnMove()
        {
            if(Move != null)
            {
                Move();
            }
        }

        /// <summary>
        /// Called by the native code when the two fingered swipe event is seen
        /// </summary>
        /// <param name="direction"></param>
        public void OnTwoFingerSwipe(TwoFinger direction)
        {
            if(TwoFingerSwipe != null)
            {
                TwoFingerSwipe(direction);
            }
        }
    }
}
