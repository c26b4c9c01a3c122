/*
 * Draws a shape filled with one colour and outlined with another. The constructor derives both
 * paints from the drawable's own paint. OnDraw sizes the shape to the canvas clip and fills it,
 * then shrinks the canvas by half the stroke width on each side so the whole outline stays inside
 * the bounds.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace IxneZo
{
	public class CustomShapeDrawable : ShapeDrawable
	{
		private Paint fillpaint, strokepaint;
		private float strokeWidth;

		public CustomShapeDrawable (Shape s, Color fill, Color stroke, float strokeWidth) : base (s)
		{
			fillpaint = new Paint (this.Paint);
			fillpaint.Color = fill;
			// The stroke paint starts as a copy of the fill paint, so it keeps its other settings,
			// and only its style, width and colour change.
			strokepaint = new Paint (fillpaint);
			strokepaint.SetStyle (Paint.Style.Stroke);
			strokepaint.StrokeWidth = strokeWidth;
			strokepaint.Color = stroke;
			this.strokeWidth = strokeWidth;
		}

		protected override void OnDraw (Shape shape, Canvas canvas, Paint paint)
		{
			shape.Resize (canvas.ClipBounds.Right, canvas.ClipBounds.Bottom);

			shape.Draw (canvas, fillpaint);

			Matrix transformMatrix = new Matrix ();

			// For example, with a 100x50 clip and a stroke width of 4, the shape is mapped into
			// 2..98 by 2..48, so a 4-pixel line centred on its edge just fits.
			transformMatrix.SetRectToRect (new RectF (0, 0, canvas.ClipBounds.Right, canvas.ClipBounds.Bottom),
				new RectF (strokeWidth / 2, strokeWidth / 2, canvas.ClipBounds.Right - strokeWidth / 2, canvas.ClipBounds.Bottom - strokeWidth / 2),
				Matrix.ScaleToFit.Fill);
			canvas.Concat (transformMatrix);

			shape.Draw (canvas, strokepaint);
		}
	}
}
