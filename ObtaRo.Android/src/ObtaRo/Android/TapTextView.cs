/*
 * A text view that treats a touch as a click when the finger is lifted less than 300 ms after it
 * went down.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Platform.Android;

using Android.Widget; 
using Android.Content;
using Android.Views;

using Java.Lang;

namespace ObtaRo.Android
{
	public class TapTextView : TextView 
	{
		long time;

		public TapTextView(Context ctxt):base(ctxt)
		{
		}

		public override bool OnTouchEvent(MotionEvent touch)
		{
			switch(touch.Action & MotionEventActions.Mask)
			{
				case MotionEventActions.Down:
					time = JavaSystem.CurrentTimeMillis();
					break;

				case MotionEventActions.Up:

					if ((JavaSystem.CurrentTimeMillis() - time) < 300)
					{
						this.CallOnClick();
					}

					break;
			}

			// Returning true for every event, Down included, keeps the following Up delivered to
			// this view.
			return true;
		}
	}
}
