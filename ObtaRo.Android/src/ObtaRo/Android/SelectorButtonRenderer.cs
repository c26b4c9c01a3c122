/*
 * Renders SelectorButton as an Android button whose background is built from the element's image,
 * scaled and centred on its background colour, with a greyed copy for the pressed state and an
 * optional border layered on top. The image is decoded once into OriginalBg and then cleared from
 * the element, so later rebuilds reuse the cached bitmap. Size changes and background or border
 * property changes trigger a rebuild. Every property change also reapplies the typeface, caps,
 * text and alpha, and maps the accessibility properties onto the native control.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using ObtaRo;
using ObtaRo.Android;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ObtaRo.SelectorButton), typeof(ObtaRo.Android.SelectorButtonRenderer))]

namespace ObtaRo.Android
{
    public class SelectorButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Holds the decoded source image, loaded by GetImageDrawable on its first call and reused
        /// after that.
        /// </summary>
        Bitmap OriginalBg;
        /// <summary>
        /// These typefaces are shared by all instances and created on first request.
        /// </summary>
        static Typeface museo500;
        static Typeface museo700;

        /// <summary>
        /// Two family names map to bundled font assets, and any other name falls back to the system
        /// sans-serif.
        /// </summary>
        Typeface GetFont(string font)
        {
            if (font == "MuseoSans-500")
            {
                if (museo500 == null)
                {
                    museo500 = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "MuseoSans_500-webfont.ttf");
                }

                return museo500;
            }
            else if (font == "MuseoSans-700")
            {
                if (museo700 == null)
                {
                    museo700 = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "MuseoSans_700-webfont.ttf");
                }

                return museo700;
            }

            return Typeface.SansSerif;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            var button = Control;
            var element = (SelectorButton)Element;
            // Only a real size change rebuilds, and a zero dimension is skipped because a bitmap
            // cannot be created with zero width or height.
            if (w != oldw || h != oldh)
            {
                if (w == 0 || h == 0) return;
                
                if (element.Image != null)
                {
                    UpdateBackgroundDrawable(w, h);
                }
                else
                {
                    // Without an image, the text is centred with no padding.
                    button.SetPadding(0, 0, 0, 0);
                    button.Gravity = global::Android.Views.GravityFlags.Center;
                }
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // On first attachment, replays the three accessibility properties through
            // OnElementPropertyChanged so their initial values reach the native control.
            if (e.OldElement == null)
            {
                var element = (SelectorButton)Element;
                OnElementPropertyChanged(element, new PropertyChangedEventArgs(SelectorButton.A11yDefaultProperty.PropertyName));
                OnElementPropertyChanged(element, new PropertyChangedEventArgs(SelectorButton.A11yEnabledProperty.PropertyName));
                OnElementPropertyChanged(element, new PropertyChangedEventArgs(SelectorButton.A11yProperty.PropertyName));
            }
        }

        public override void ChildDrawableStateChanged(global::Android.Views.View child)
        {
            base.ChildDrawableStateChanged(child);

            Control.Text = Control.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Control == null) return;

            var button = Control;
            var element = (SelectorButton)Element;
            if (e.PropertyName == AbsoluteLayout.BackgroundColorProperty.PropertyName ||
            e.PropertyName == Button.BorderColorProperty.PropertyName ||
            e.PropertyName == Button.BorderWidthProperty.PropertyName ||
            e.PropertyName == Button.BorderRadiusProperty.PropertyName)
            {
                // Uses the current pixel size; if it is still zero, GetImageDrawable returns null
                // and only the border, if any, is drawn.
                UpdateBackgroundDrawable(Width, Height);
            }

            var font = Element.Font.FontFamily;
            if (!string.IsNullOrWhiteSpace(font))
            {
                Control.Typeface = GetFont(font);
            }

            // This runs on every property change, whichever property changed.
            button.SetAllCaps(false);
            Control.Text = Control.Text;

            // Disabled buttons are drawn at half opacity.
            button.Alpha = Control.Enabled ? 1.0f : 0.5f;

            // A11yDefault sets importance and focusability directly, and A11yEnabled only takes
            // effect while A11yDefault is true.
            if (e.PropertyName == LabelPlus.A11yDefaultProperty.PropertyName)
            {
                // A failure setting ImportantForAccessibility is ignored, so focusability is still
                // applied.
                try
                {
                    Control.ImportantForAccessibility = element.A11yDefault ? global::Android.Views.ImportantForAccessibility.Yes : global::Android.Views.ImportantForAccessibility.No;
                }
                catch (Exception) { }
                Control.Focusable = element.A11yDefault;
            }
            else if (e.PropertyName == LabelPlus.A11yEnabledProperty.PropertyName)
            {
                if (element.A11yDefault == true)
                {
                    try
                    {
                        Control.ImportantForAccessibility = element.A11yEnabled ? global::Android.Views.ImportantForAccessibility.Yes : global::Android.Views.ImportantForAccessibility.No;
                    }
                    catch (Exception) { }
                    Control.Focusable = element.A11yEnabled;
                }
                else
                {
                    try
                    {
                        Control.ImportantForAccessibility = global::Android.Views.ImportantForAccessibility.No;
                    }
                    catch (Exception) { }
                    Control.Focusable = false;
                }
            }
            else if (e.PropertyName == LabelPlus.A11yProperty.PropertyName)
            {
                Control.ContentDescription = element.A11y;
            }
        }

        /// <summary>
        /// async void means the caller goes on without waiting, and the background is swapped in
        /// once the image drawables are ready.
        /// </summary>
        async void UpdateBackgroundDrawable(int w, int h)
        {
            var drawables = await GetImageDrawable(w, h);

            var element = (SelectorButton)Element;

            GradientDrawable gd = null;
            // A border layer is built only for a non-zero BorderWidth, and its transparent fill
            // lets the image layer below show through.
            if (element.BorderWidth != 0)
            {
                gd = new GradientDrawable();
                gd.SetColor(global::Android.Graphics.Color.Transparent.ToArgb());
                gd.SetStroke((int)element.BorderWidth, element.BorderColor.ToAndroid());
                gd.SetCornerRadius((float)element.BorderRadius);
            }

            // With neither image nor border, the existing background is left as it is.
            if (drawables != null || gd != null)
            {
                var background = new StateListDrawable();

                var listPressed = new List<Drawable>();
                if (drawables != null)
                {
                    listPressed.Add(drawables.Item2);
                }
                if (gd != null)
                {
                    listPressed.Add(gd);
                }

                // The pressed entry is added before the wildcard because StateListDrawable uses
                // the first matching state set, and the wildcard matches every state.
                // LayerDrawable draws the image first and the border over it.
                background.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, new LayerDrawable(listPressed.ToArray()));

                var listDefault = new List<Drawable>();
                if (drawables != null)
                {
                    listDefault.Add(drawables.Item1);
                }
                if (gd != null)
                {
                    listDefault.Add(gd);
                }
                // The wildcard entry serves as the default whenever the button is not pressed.
                background.AddState(StateSet.WildCard.ToArray(), new LayerDrawable(listDefault.ToArray()));

                Control.SetBackgroundDrawable(background);
            }
        }

        /// <summary>
        /// Returns normal and pressed drawables of exactly w by h pixels, or null when there is no
        /// image to draw or no size yet.
        /// </summary>
        async Task<Tuple<Drawable, Drawable>> GetImageDrawable(int w, int h)
        {
            var button = Control;
            var element = (SelectorButton)Element;

            FileImageSource bg = null;

            // The lock covers only checking and capturing the image; the load itself runs outside
            // because C# does not allow await inside a lock statement.
            lock (this)
            {
                // With no image and nothing cached, or no size yet (OnSizeChanged draws it then),
                // there is nothing to draw, so the caller keeps the current background.
                if ((element.Image == null && OriginalBg == null) || w == 0 || h == 0) return null;

                // Only the first call loads the image, and later calls reuse OriginalBg.
                if (OriginalBg == null)
                {
                    bg = element.Image;
                }
            }

            if (bg != null)
            {
                OriginalBg = await new FileImageSourceHandler().LoadImageAsync(element.Image, button.Context);
            }

            Drawable normalState;
            Drawable pressedState;
            lock (this)
            {
                var bitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
                bitmap.EraseColor(element.BackgroundColor.ToAndroid());
                var pressedBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
                pressedBitmap.EraseColor(element.BackgroundColor.ToAndroid());

                // This leaves a 4-pixel margin on each side once centred. For a 108 by 58 button
                // and a 200 by 100 image, the space is 100 by 50, ratio = min(0.5, 0.5) = 0.5, and
                // the image is drawn at 100 by 50 at offset (4, 4).
                double availableWidth = w - 8.0f;
                double availableHeight = h - 8.0f;

                // The smaller factor keeps the aspect ratio and fits both dimensions, and an image
                // smaller than the space is enlarged.
                var ratio = System.Math.Min(availableWidth / OriginalBg.Width, availableHeight / OriginalBg.Height);

                var scaled = Bitmap.CreateScaledBitmap(OriginalBg, (int)(OriginalBg.Width * ratio), (int)(OriginalBg.Height * ratio), false);

                var canvas = new global::Android.Graphics.Canvas(bitmap);
                var paint = new global::Android.Graphics.Paint(PaintFlags.FilterBitmap);
                canvas.DrawBitmap(scaled, (w - scaled.Width) / 2, (h - scaled.Height) / 2, paint);

                normalState = new BitmapDrawable(bitmap);


                var pressedCanvas = new global::Android.Graphics.Canvas(pressedBitmap);
                var pressedPaint = new global::Android.Graphics.Paint(PaintFlags.FilterBitmap);
                // The filter multiplies each colour channel by grey, roughly halving it, so the
                // pressed image looks darker.
                pressedPaint.SetColorFilter(new LightingColorFilter(Xamarin.Forms.Color.Gray.ToAndroid(), 1));
                pressedCanvas.DrawBitmap(scaled, (w - scaled.Width) / 2, (h - scaled.Height) / 2, pressedPaint);

                pressedState = new BitmapDrawable(pressedBitmap);

                // Clearing Image makes later calls reuse OriginalBg instead of reloading, and
                // later size changes then take the no-image branch in OnSizeChanged.
                element.Image = null;
            }

            return new Tuple<Drawable, Drawable>(normalState, pressedState);
        }
    }
}
