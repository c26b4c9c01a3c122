// Stand-in for Mono.Android (no Android on this machine): only what the Android head (ObtaRo.Android) calls. Nothing is drawn;
// colours, sizes and settings are kept.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color (int argb) { this.argb = argb; }

		public byte A => (byte)(argb >> 24);
		public byte R => (byte)(argb >> 16);
		public byte G => (byte)(argb >> 8);
		public byte B => (byte)argb;

		public int ToArgb () => argb;

		public static Color Argb (int alpha, int red, int green, int blue) => new Color ((alpha & 255) << 24 | (red & 255) << 16 | (green & 255) << 8 | (blue & 255));

		public static Color Rgb (int red, int green, int blue) => Argb (255, red, green, blue);

		public static int GetRedComponent (int color) => (color >> 16) & 255;
		public static int GetGreenComponent (int color) => (color >> 8) & 255;
		public static int GetBlueComponent (int color) => color & 255;

		public static Color White => Argb (255, 255, 255, 255);
		public static Color Black => Argb (255, 0, 0, 0);
		public static Color Transparent => Argb (0, 0, 0, 0);

		public static implicit operator int (Color color) => color.argb;

		public override string ToString () => "#" + ((uint)argb).ToString ("X8");
	}

	public class Typeface : Java.Lang.Object
	{
		public string Name { get; private set; }

		public static Typeface SansSerif { get; } = new Typeface { Name = "sans-serif" };

		/// <summary>No font is loaded; the typeface only keeps the asset's name.</summary>
		public static Typeface CreateFromAsset (Android.Content.Res.AssetManager mgr, string path) => new Typeface { Name = path };
	}

	[Flags]
	public enum PaintFlags { FilterBitmap = 2 }

	public class Paint : Java.Lang.Object
	{
		public class Style : Java.Lang.Object
		{
			public static Style Stroke { get; } = new Style ();
		}

		public Paint () { }

		public Paint (PaintFlags flags) { }

		/// <summary>
		/// Only Color and TextSize are copied. Android's copy constructor copies every setting,
		/// StrokeWidth and style included.
		/// </summary>
		public Paint (Paint paint)
		{
			Color = paint.Color;
			TextSize = paint.TextSize;
		}

		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; }

		public void SetStyle (Style style) { }

		public ColorFilter SetColorFilter (ColorFilter filter) => filter;

		/// <summary>Bounds estimated from the text length and text size.</summary>
		public void GetTextBounds (string text, int start, int end, Rect bounds)
		{
			bounds.Left = 0;
			bounds.Top = (int)-TextSize;
			bounds.Right = (int)((end - start) * TextSize * 0.55f);
			bounds.Bottom = 0;
		}
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class LightingColorFilter : ColorFilter
	{
		public LightingColorFilter (int mul, int add) { }
	}

	public class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;

		public int Width () => Right - Left;
		public int Height () => Bottom - Top;
	}

	public class RectF : Java.Lang.Object
	{
		public RectF (float left, float top, float right, float bottom) { }
	}

	public class Path : Java.Lang.Object
	{
		public void MoveTo (float x, float y) { }

		public void LineTo (float x, float y) { }
	}

	public class Matrix : Java.Lang.Object
	{
		public class ScaleToFit : Java.Lang.Object
		{
			public static ScaleToFit Fill { get; } = new ScaleToFit ();
		}

		/// <summary>
		/// This returns true without computing anything, so the matrix stays unchanged. Android
		/// fills in the scaling matrix, and it returns false when the source rectangle is empty.
		/// </summary>
		public bool SetRectToRect (RectF src, RectF dst, ScaleToFit stf) => true;
	}

	public class Bitmap : Java.Lang.Object
	{
		public class Config : Java.Lang.Object
		{
			public static Config Argb8888 { get; } = new Config ();
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>
		/// Both factories keep only the size, and no pixels are allocated. EraseColor and
		/// DrawBitmap therefore change nothing that could be read back.
		/// </summary>
		public static Bitmap CreateBitmap (int width, int height, Config config) => new Bitmap { Width = width, Height = height };

		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };

		public void EraseColor (int c) { }
	}

	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap bitmap;

		public Canvas (Bitmap bitmap) { this.bitmap = bitmap; }

		/// <summary>
		/// The clip is always the full bitmap, or zero when the canvas has no bitmap, because
		/// Concat and the drawing calls leave no state behind.
		/// </summary>
		public Rect ClipBounds => new Rect { Right = bitmap?.Width ?? 0, Bottom = bitmap?.Height ?? 0 };

		public void Concat (Matrix matrix) { }

		public void DrawBitmap (Bitmap bitmap, float left, float top, Paint paint) { }
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>Stand-in: the resource id it was made from, if any.</summary>
		public int ResourceId { get; set; }
	}

	public class ShapeDrawable : Drawable
	{
		public ShapeDrawable (Shapes.Shape s) { Shape = s; }

		public Shapes.Shape Shape { get; }

		public Paint Paint { get; } = new Paint ();

		protected virtual void OnDraw (Shapes.Shape shape, Canvas canvas, Paint paint) { }
	}

	public class GradientDrawable : Drawable
	{
		public void SetColor (int argb) { }

		public void SetStroke (int width, int color) { }

		public void SetCornerRadius (float radius) { }
	}

	public class StateListDrawable : Drawable
	{
		public void AddState (int [] stateSet, Drawable drawable) { }
	}

	public class LayerDrawable : Drawable
	{
		public LayerDrawable (Drawable [] layers) { }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable (Bitmap bitmap) { }
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public class Shape : Java.Lang.Object
	{
		public void Resize (float width, float height) { }

		public void Draw (Canvas canvas, Paint paint) { }
	}

	public class RoundRectShape : Shape
	{
		public RoundRectShape (float [] outerRadii, RectF inset, float [] innerRadii) { }
	}

	public class PathShape : Shape
	{
		public PathShape (Path path, float stdWidth, float stdHeight) { }
	}
}
