// Stand-in for Mono.Android and AndroidX (no Android on this machine): only what the Android head (ObtaRo.Android) calls.
// Widgets keep their state (text, images, progress, rows) and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, CenterInParent = 13, CenterVertical = 15 }

	public class TextView : View
	{
		public enum BufferType { Normal }

		Java.Lang.ICharSequence text = new Java.Lang.String ("");

		public TextView (Context context) : base (context) { }

		public string Text {
			get => text.ToString ();
			set => text = new Java.Lang.String (value ?? "");
		}

		public Java.Lang.ICharSequence TextFormatted {
			get => text;
			set => text = value ?? new Java.Lang.String ("");
		}

		public void SetText (string value, BufferType type) => Text = value;

		/// <summary>Text size in pixels (set in sp).</summary>
		public float TextSize {
			get => Paint.TextSize;
			set => Paint.TextSize = Android.Util.TypedValue.ApplyDimension (Android.Util.ComplexUnitType.Sp, value, Resources.DisplayMetrics);
		}

		public void SetTextSize (Android.Util.ComplexUnitType unit, float size) => Paint.TextSize = Android.Util.TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);

		public Android.Text.TextPaint Paint { get; } = new Android.Text.TextPaint { TextSize = 14 };

		public Android.Graphics.Typeface Typeface { get; set; }

		public GravityFlags Gravity { get; set; }

		public int CurrentTextColor { get; private set; } = Android.Graphics.Color.Black;

		public Android.Content.Res.ColorStateList TextColors => new Android.Content.Res.ColorStateList (CurrentTextColor);

		public void SetTextColor (Android.Graphics.Color color) => CurrentTextColor = color;

		public int LinkTextColor { get; private set; }

		public void SetLinkTextColor (Android.Graphics.Color color) => LinkTextColor = color;

		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

		internal override (int, int) Content ()
		{
			var lines = Text.Split ('\n');
			// Estimated from character counts, not measured with the font, and padding is not
			// added: a longest line of ten characters over two lines at size 20 gives 110 by 48.
			return ((int)(lines.Max (l => l.Length) * Paint.TextSize * 0.55f), (int)(lines.Length * Paint.TextSize * 1.2f));
		}
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { }

		public void SetAllCaps (bool allCaps) { }
	}

	public class ImageView : View
	{
		public class ScaleType : Java.Lang.Object
		{
			public static ScaleType FitCenter { get; } = new ScaleType ();
		}

		public ImageView (Context context) : base (context) { }

		/// <summary>Stand-in: what the view shows (a blank placeholder, its resource id or file address).</summary>
		public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
		public int ImageResource { get; private set; }
		public Android.Net.Uri ImageUri { get; private set; }

		public void SetImageDrawable (Android.Graphics.Drawables.Drawable drawable) => Drawable = drawable;

		/// <summary>
		/// Kept apart from Drawable, which stays as last set; Android replaces the drawable and
		/// measures its intrinsic size, while here an image measures zero unless its params fix
		/// one.
		/// </summary>
		public void SetImageResource (int resId) => ImageResource = resId;

		public void SetImageURI (Android.Net.Uri uri) => ImageUri = uri;

		public void SetScaleType (ScaleType scaleType) { }
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context) : base (context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar (Context context) : base (context) { }

		public int Max { get; set; } = 100;
		/// <summary>
		/// Not clamped to 0..Max, unlike Android.
		/// </summary>
		public int Progress { get; set; }
		public int SecondaryProgress { get; set; }
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar (Context context) : base (context) { }
	}

	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout (Context context) : base (context) { }
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public GravityFlags Gravity { get; set; }
		}

		public LinearLayout (Context context) : base (context) { }

		public Orientation Orientation { get; set; }

		public void SetGravity (GravityFlags gravity) { }

		internal override bool Vertical => Orientation == Orientation.Vertical;
	}

	/// <summary>
	/// Sized as a vertical stack of its children, unlike Android, which places each child by its
	/// rules.
	/// </summary>
	public class RelativeLayout : ViewGroup
	{
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public Dictionary<LayoutRules, int> Rules { get; } = new Dictionary<LayoutRules, int> ();

			public void AddRule (LayoutRules verb) => Rules [verb] = -1;

			public void AddRule (LayoutRules verb, int subject) => Rules [verb] = subject;
		}

		public RelativeLayout (Context context) : base (context) { }

		/// <summary>Views laid over another one (AlignTop) add nothing to the height.</summary>
		internal override bool Counts (View child) => !((child.LayoutParameters as LayoutParams)?.Rules.ContainsKey (LayoutRules.AlignTop) ?? false);
	}

	public class TableLayout : LinearLayout
	{
		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
		}

		public TableLayout (Context context) : base (context) { Orientation = Orientation.Vertical; }
	}

	public class TableRow : LinearLayout
	{
		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public int Span { get; set; }
			public int Column { get; set; }
		}

		public TableRow (Context context) : base (context) { }
	}

	/// <summary>
	/// Takes any number of children and stacks them, where Android's ScrollView allows only one
	/// child.
	/// </summary>
	public class ScrollView : ViewGroup
	{
		public ScrollView (Context context) : base (context) { }
	}

	public class HorizontalScrollView : ViewGroup
	{
		public HorizontalScrollView (Context context) : base (context) { }

		internal override bool Vertical => false;
	}

	public abstract class BaseAdapter : Java.Lang.Object
	{
		internal event Action Changed;

		public abstract int Count { get; }

		public abstract Java.Lang.Object GetItem (int position);

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public void NotifyDataSetChanged () => Changed?.Invoke ();
	}

	/// <summary>Holds a row view for every item of its adapter (all of them count as visible).</summary>
	public class ListView : ViewGroup
	{
		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
		}

		BaseAdapter adapter;

		public ListView (Context context) : base (context) { }

		public BaseAdapter Adapter {
			get => adapter;
			set {
				adapter = value;
				adapter.Changed += Fill;
				Fill ();
			}
		}

		public Android.Graphics.Drawables.Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		/// <summary>
		/// Fixed: every row counts as visible from 0, even after scrolling.
		/// </summary>
		public int FirstVisiblePosition => 0;
		public int LastVisiblePosition => ChildCount - 1;

		/// <summary>Shows the row at position first: the list scrolls to that row's top.</summary>
		public void SetSelection (int position) => ScrollTo (0, Enumerable.Range (0, Math.Min (position, ChildCount)).Sum (i => GetChildAt (i).MeasuredHeight));

		void Fill ()
		{
			var old = Enumerable.Range (0, ChildCount).Select (GetChildAt).ToList ();
			RemoveAllViews ();
			// One row view per item, reusing the old child at the same index as convertView;
			// Android only makes views for rows on screen.
			for (int i = 0; i < adapter.Count; i++)
				AddView (adapter.GetView (i, i < old.Count ? old [i] : null, this));
		}
	}
}

namespace AndroidX.Core.Widget
{
	public class NestedScrollView : ViewGroup
	{
		public NestedScrollView (Context context) : base (context) { }

		public bool SmoothScrollingEnabled { get; set; }

		/// <summary>
		/// Jumps at once; Android animates.
		/// </summary>
		public void SmoothScrollTo (int x, int y) => ScrollTo (x, y);
	}
}

namespace Android.Content.Res
{
	public class ColorStateList : Java.Lang.Object
	{
		public ColorStateList (int color) { DefaultColor = color; }

		public int DefaultColor { get; }
	}
}
