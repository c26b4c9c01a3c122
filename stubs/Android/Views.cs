// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls. Views keep the
// state the app reads back (ids, sizes, visibility, text, scroll) and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum ImportantForAccessibility { Yes = 1, No = 2, NoHideDescendants = 4 }

	[Flags]
	public enum GravityFlags { Left = 3, CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, PointerDown = 5, PointerUp = 6, Mask = 255 }

	[Flags]
	public enum WindowManagerFlags { Fullscreen = 1024 }

	public class Window : Java.Lang.Object
	{
		public WindowManagerFlags Flags { get; private set; }

		public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
	}

	public class MotionEvent : Java.Lang.Object
	{
		float [] xs, ys;

		public MotionEventActions Action { get; private set; }

		public int PointerCount => xs.Length;

		public float GetX () => xs [0];
		public float GetY () => ys [0];
		public float GetX (int pointerIndex) => xs [pointerIndex];
		public float GetY (int pointerIndex) => ys [pointerIndex];

		/// <summary>
		/// The down time, event time and meta state are ignored; the event keeps only the action
		/// and one pointer.
		/// </summary>
		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
			new MotionEvent { Action = action, xs = new [] { x }, ys = new [] { y } };

		/// <summary>Stand-in: an event with several pointers (x, y in pixels).</summary>
		public static MotionEvent Obtain (MotionEventActions action, float [] xs, float [] ys) =>
			new MotionEvent { Action = action, xs = xs, ys = ys };
	}

	public interface IViewParent
	{
	}

	public class View : Java.Lang.Object
	{
		public interface IOnClickListener
		{
			void OnClick (View v);
		}

		public class LayoutChangeEventArgs : EventArgs
		{
		}

		IOnClickListener clickListener;
		int scrollX, scrollY;

		public View (Android.Content.Context context) { Context = context; }

		public Android.Content.Context Context { get; }
		public Android.Content.Res.Resources Resources => Context.Resources;

		public int Id { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public IViewParent Parent { get; internal set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public ImportantForAccessibility ImportantForAccessibility { get; set; }
		public string ContentDescription { get; set; }
		public float Alpha { get; set; } = 1;
		public Java.Lang.Object Tag { get; set; }
		public bool HorizontalScrollBarEnabled { get; set; }
		public bool VerticalScrollBarEnabled { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }

		/// <summary>Stand-in: the last background colour or drawable set.</summary>
		public Android.Graphics.Color BackgroundColor { get; private set; }
		public Android.Graphics.Drawables.Drawable Background { get; private set; }

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		public int ScrollX {
			get => scrollX;
			set => ScrollTo (value, scrollY);
		}

		public int ScrollY {
			get => scrollY;
			set => ScrollTo (scrollX, value);
		}

		public event EventHandler Click;

		public void ScrollTo (int x, int y)
		{
			int oldX = scrollX, oldY = scrollY;
			scrollX = x;
			scrollY = y;
			if (oldX != x || oldY != y)
				OnScrollChanged (x, y, oldX, oldY);
		}

		protected virtual void OnScrollChanged (int l, int t, int oldl, int oldt) { }

		public void SetOnClickListener (IOnClickListener listener) => clickListener = listener;

		/// <summary>Runs the click as a tap would.</summary>
		public bool CallOnClick ()
		{
			clickListener?.OnClick (this);
			Click?.Invoke (this, EventArgs.Empty);
			return clickListener != null || Click != null;
		}

		public virtual bool OnTouchEvent (MotionEvent e) => false;

		public void SetBackgroundColor (Android.Graphics.Color color) => BackgroundColor = color;

		public void SetBackgroundDrawable (Android.Graphics.Drawables.Drawable d) => Background = d;

		/// <summary>
		/// Padding is not kept here, so it never enters the measured size; Android stores it, and
		/// text views add it when measuring.
		/// </summary>
		public void SetPadding (int left, int top, int right, int bottom) { }

		/// <summary>
		/// Ignored, so a minimum never raises the measured size as it does in Android's default
		/// measuring.
		/// </summary>
		public void SetMinimumWidth (int minWidth) { }

		public void SetMinimumHeight (int minHeight) { }

		public void BringToFront () => (Parent as ViewGroup)?.ToFront (this);

		public View FindViewById (int id) => Find (id);

		public T FindViewById<T> (int id) where T : View => (T)Find (id);

		internal virtual View Find (int id) => Id == id ? this : null;

		public void Measure (int widthMeasureSpec, int heightMeasureSpec) => OnMeasure (widthMeasureSpec, heightMeasureSpec);

		/// <summary>Stand-in measure: fixed sizes from the layout params, else what the view holds.</summary>
		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var (w, h) = Content ();
			// The measure specs are ignored: a positive fixed size in the layout params wins, else
			// the content size, whereas Android's default takes the spec size when the spec is
			// exact or at-most.
			SetMeasuredDimension (LayoutParameters?.Width > 0 ? LayoutParameters.Width : w, LayoutParameters?.Height > 0 ? LayoutParameters.Height : h);
		}

		internal virtual (int, int) Content () => (0, 0);

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public void Layout (int l, int t, int r, int b)
		{
			int oldW = Width, oldH = Height;
			Left = l; Top = t; Width = r - l; Height = b - t;
			if (oldW != Width || oldH != Height)
				OnSizeChanged (Width, Height, oldW, oldH);
		}

		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh) { }
	}

	public class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public int Width { get; set; }
			public int Height { get; set; }

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}
		}

		public class MarginLayoutParams : LayoutParams
		{
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }

			public MarginLayoutParams (int width, int height) : base (width, height) { }

			public void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
			}
		}

		readonly List<View> children = new List<View> ();

		public ViewGroup (Android.Content.Context context) : base (context) { }

		public int ChildCount => children.Count;

		public View GetChildAt (int index) => index >= 0 && index < children.Count ? children [index] : null;

		public void AddView (View child)
		{
			// Unlike Android, this accepts a child that already has a parent, and a child without
			// layout params keeps null where Android gives it default ones.
			children.Add (child);
			child.Parent = this;
		}

		public void AddView (View child, LayoutParams layoutParams)
		{
			child.LayoutParameters = layoutParams;
			AddView (child);
		}

		public void RemoveView (View child)
		{
			if (children.Remove (child))
				child.Parent = null;
		}

		public void RemoveAllViews ()
		{
			foreach (var c in children)
				c.Parent = null;
			children.Clear ();
		}

		internal void ToFront (View child)
		{
			children.Remove (child);
			children.Add (child);
		}

		public void SetClipChildren (bool clipChildren) { }

		public virtual bool OnInterceptTouchEvent (MotionEvent ev) => false;

		public virtual void ChildDrawableStateChanged (View child) { }

		internal override View Find (int id) => base.Find (id) ?? children.Select (c => c.Find (id)).FirstOrDefault (v => v != null);

		/// <summary>Children stacked (Vertical) or in a row; the size of the visible ones plus margins.</summary>
		internal virtual bool Vertical => true;

		internal virtual bool Counts (View child) => true;

		/// <summary>
		/// Every group measures as a column or row of its non-gone children plus margins, each
		/// measured with zero specs; Android leaves this to each layout class.
		/// </summary>
		internal override (int, int) Content ()
		{
			int w = 0, h = 0;
			foreach (var c in children.Where (c => c.Visibility != ViewStates.Gone && Counts (c))) {
				c.Measure (0, 0);
				var m = c.LayoutParameters as MarginLayoutParams;
				int cw = c.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0);
				int ch = c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
				w = Vertical ? Math.Max (w, cw) : w + cw;
				h = Vertical ? h + ch : Math.Max (h, ch);
			}
			return (w, h);
		}
	}
}
