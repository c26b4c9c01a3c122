/*
 * Renders LabelPlus on Android. It maps the element's font name to a bundled typeface, draws a
 * rounded border behind the text, turns HTML from FormattedTextHtml into styled spans, and applies
 * the accessibility settings. Property changes flow through OnElementPropertyChanged, which
 * OnElementChanged also calls once per property on first attach, so initial values take the same
 * path as later updates. Clickable link spans arrive through the element's AddLinkEvent or its
 * delayedLinks queue; each HTML update rebuilds the whole text, so spans must be added after
 * formatting. Loaded typefaces are cached in static fields shared by all instances.
 */
using System;
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Text.Method;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Media;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(ObtaRo.LabelPlus),               typeof(ObtaRo.Android.LabelPlusRenderer))]

namespace ObtaRo.Android
{
    /// <summary>
    /// Label plus renderer.
    /// </summary>
    public class LabelPlusRenderer : LabelRenderer
    {
        /// <summary>
        /// Typefaces are loaded from assets at most once and then shared by every renderer instance
        /// in the process.
        /// </summary>
        private static Typeface museo500 = null;
        private static Typeface museo700 = null;
        private string currentHTML;

        /// <summary>
        /// "MuseoSans-700", or "MuseoSans-500" with the Bold attribute, maps to the 700 weight, and
        /// plain "MuseoSans-500" maps to the 500 weight. Any other family falls back to the system
        /// sans-serif typeface, so family names must match exactly.
        /// </summary>
        private Typeface GetFont(Font font)
        {
            if ((font.FontFamily == "MuseoSans-700") || ((font.FontFamily == "MuseoSans-500") && font.FontAttributes.HasFlag(FontAttributes.Bold)))
            {
                if (museo700 == null)
                {
                    museo700 = global::Android.Graphics.Typeface.CreateFromAsset(Forms.Context.Assets, "MuseoSans_700-webfont.ttf");
                }

                return (museo700);
            }
            else if (font.FontFamily == "MuseoSans-500")
            {
                if (museo500 == null)
                {
                    museo500 = global::Android.Graphics.Typeface.CreateFromAsset(Forms.Context.Assets, "MuseoSans_500-webfont.ttf");
                }

                return (museo500);
            }
            else
            {
                return(global::Android.Graphics.Typeface.SansSerif);
            }
        }

        /// <summary>
        /// An empty or whitespace family leaves the control's current typeface untouched.
        /// </summary>
        void SetFont()
        {
            if (!string.IsNullOrWhiteSpace(Element.Font.FontFamily))
            {
                Control.Typeface = GetFont(Element.Font);
            }
        }

        /// <summary>
        /// Border values are kept in fields so that a change to any one border property can rebuild
        /// the background from all current values.
        /// </summary>
        private float borderWidth = 1;
        private global::Android.Graphics.Color borderColor = global::Android.Graphics.Color.Argb(255, 255, 255, 255);
        private float borderRadius = 4;
        /// <summary>
        /// White acts as "not captured yet": setFormattedTextAsHtml replaces it with the control's
        /// current text colour, and if that colour is itself white the capture repeats on each
        /// call.
        /// </summary>
        private int originalColor = global::Android.Graphics.Color.White.ToArgb();

        /// <summary>
        /// This link span reports taps to the element's action with the label and the link id, and
        /// draws its text underlined in the colour it was given.
        /// </summary>
        private class ControlledClickableSpan : ClickableSpan
        {
            private Xamarin.Forms.Color color;
            private System.Action<LabelPlus, string> action;
            private string id;
            private LabelPlus label;

            public ControlledClickableSpan(LabelPlus label, LabelPlus.UnderlineStyle style, Xamarin.Forms.Color color, System.Action<LabelPlus, string> action, string id)
            {
                this.label = label;
                this.color = color;
                this.action = action;
                this.id = id;
            }

            public override void OnClick(global::Android.Views.View widget)
            {
                // A null action makes the tap do nothing.
                if (action != null)
                {
                    action(label, id);
                }
            }

            public override void UpdateDrawState(TextPaint ds)
            {
                // The link is drawn in its own colour.
                ds.LinkColor = color.ToAndroid().ToArgb();
                ds.Color = color.ToAndroid();
                // Underlining is applied to every link.
                ds.UnderlineText = true;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            // Setup runs only when there is no previous element, so the link handler is subscribed
            // once per renderer.
            if (e.OldElement == null)
            {
                // Add event handler for links

                LabelPlus label = ((LabelPlus) Element);

                // The handler adds spans to whatever text the control is showing when the event
                // fires.
                label.AddLinkEvent += HandleAddLinkEvent;

                // Font

                SetFont();

                // Border color

                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.BorderColorProperty.PropertyName));

                // Border width

                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.BorderWidthProperty.PropertyName));

                // Border radius

                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.BorderRadiusProperty.PropertyName));

                // Formatted text

                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.FormattedTextHTMLProperty.PropertyName));

                // Accessibility

                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.A11yDefaultProperty.PropertyName));
                // The enabled handler runs after the default handler, so its values are the ones
                // that stay; when A11yDefault is false it again forces ImportantForAccessibility
                // to No and Focusable to false.
                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.A11yEnabledProperty.PropertyName));
                OnElementPropertyChanged(label, new PropertyChangedEventArgs(LabelPlus.A11yProperty.PropertyName));
            }
        }

        /// <summary>
        /// The current formatted text is wrapped in a new builder, the span is attached and the
        /// result reassigned, which keeps earlier spans. The span runs from start to start + end,
        /// so end acts as a length: start 4 and end 6 cover characters 4 to 10. InclusiveInclusive
        /// lets text inserted at either edge join the link.
        /// </summary>
        private void HandleAddLinkEvent(int start, int end, LabelPlus.UnderlineStyle style, Xamarin.Forms.Color color, System.Action<LabelPlus, string> action, string id)
        {
            ControlledClickableSpan click = new ControlledClickableSpan((LabelPlus) Element, style, color, action, id);

            global::Android.Text.SpannableStringBuilder str = new SpannableStringBuilder(Control.TextFormatted);

            SpanTypes flag = SpanTypes.InclusiveInclusive;

            str.SetSpan(click, start, start + end, flag);

            Control.TextFormatted = str;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes can arrive before the native control exists or after the element is
            // gone, and both cases are skipped.
            if ((Element == null) || (Control == null))
            {
                return;
            }

            LabelPlus label = ((LabelPlus) Element);

            // Field-specific changes

            if (e.PropertyName == LabelPlus.BorderColorProperty.PropertyName) 
            {
                borderColor = label.BorderColour.ToAndroid();
                setDrawable();
            } 

            else if (e.PropertyName == LabelPlus.BorderWidthProperty.PropertyName) 
            {
                // The width is truncated to a whole number before it is stored, so 1.7 becomes 1.
                borderWidth = (int)label.BorderWidth;
                setDrawable();
            } 

            else if (e.PropertyName == LabelPlus.BorderRadiusProperty.PropertyName) 
            {
                borderRadius = label.BorderRadius;
                setDrawable();
            } 

            else if (e.PropertyName == LabelPlus.FormattedTextHTMLProperty.PropertyName) 
            {
                // A null HTML value leaves the current text as it is.
                if (label.FormattedTextHtml != null)
                {
                    currentHTML = label.FormattedTextHtml;
                    setFormattedTextAsHtml(label.FormattedTextHtml, Control);
                }
            }

            else if (e.PropertyName == Xamarin.Forms.Label.FontProperty.PropertyName)
            {
                if (!string.IsNullOrWhiteSpace(Element.Font.FontFamily))
                {
                    Control.Typeface = GetFont(Element.Font);
                }
            }

            else if (e.PropertyName == Xamarin.Forms.Label.TextColorProperty.PropertyName)
            {
                // A text colour change only reapplies the typeface here.
                if (!string.IsNullOrWhiteSpace(Element.Font.FontFamily))
                {
                    Control.Typeface = GetFont(Element.Font);
                }
            }

            else if (e.PropertyName == LabelPlus.A11yDefaultProperty.PropertyName)
            {
                // Any exception from setting ImportantForAccessibility is swallowed, so Focusable
                // below is still updated.
                try
                {
                    Control.ImportantForAccessibility = label.A11yDefault ? ImportantForAccessibility.Yes : ImportantForAccessibility.No;
                }

                catch (System.Exception)
                {
                }

                Control.Focusable = label.A11yDefault;
            }

            else if (e.PropertyName == LabelPlus.A11yEnabledProperty.PropertyName)
            {
                // The enabled flag takes effect only while A11yDefault is true; otherwise the
                // label is kept out of accessibility and focus whatever A11yEnabled says.
                if (label.A11yDefault)
                {
                    try
                    {
                        Control.ImportantForAccessibility = label.A11yEnabled ? ImportantForAccessibility.Yes : ImportantForAccessibility.No;
                    }

                    catch (System.Exception)
                    {
                    }

                    Control.Focusable = label.A11yEnabled;
                }

                else
                {
                    try
                    {
                        Control.ImportantForAccessibility = ImportantForAccessibility.No;
                    }

                    catch (System.Exception)
                    {
                    }

                    Control.Focusable = false;
                }
            }

            else if (e.PropertyName == LabelPlus.A11yProperty.PropertyName)
            {
                Control.ContentDescription = label.A11y;
            }
        }

        /// <summary>
        /// This overload uses the label's default text colour as the link colour.
        /// </summary>
        public static bool formatHTML(string html, global::Android.Widget.TextView label)
        {
            return(formatHTML(html, label, new global::Android.Graphics.Color(label.TextColors.DefaultColor)));
        }

        public static bool formatHTML(string html, global::Android.Widget.TextView label, global::Android.Graphics.Color color)
        {
            // Empty div-wrapped line breaks, in both the self-closing and the plain form, are
            // collapsed to a single break before parsing.
            html = html.Replace("<div><br/></div>", "<br/>");
            html = html.Replace("<div><br></div>", "<br>");

            var cs = global::Android.Text.Html.FromHtml(html);
            var str = new SpannableStringBuilder(cs);

            // Every span is scanned, since all spans are Java objects. Subscript and superscript
            // spans get an extra half-size span over the same range with the same flags, so they
            // are drawn smaller as well as shifted.
            foreach (var p in str.GetSpans(0, str.Length(), Java.Lang.Class.FromType(typeof(Java.Lang.Object))))
            {
                if ((p is global::Android.Text.Style.SubscriptSpan) || (p is global::Android.Text.Style.SuperscriptSpan))
                {
                    var start = str.GetSpanStart(p);
                    var end = str.GetSpanEnd(p);
                    var flags = str.GetSpanFlags(p);

                    str.SetSpan(new global::Android.Text.Style.RelativeSizeSpan(0.5f), start, end, flags);
                }
            }

            label.SetLinkTextColor(color);
            label.TextFormatted = str;

            // Now for angstrom symbols

            str = new SpannableStringBuilder(label.TextFormatted);

            // Positions come from the plain Text of the value just assigned, which has the same
            // characters as the spannable, so the indices line up. For "12 Å" the index is 3, and
            // a 0.8 size span covers 3 to 4.
            var text = label.Text;
            var startIndex = 0;
            var sI = 0;
            bool found = false;

            // The search resumes one character past each hit, so every occurrence is found; the
            // text is reassigned only if at least one was found.
            while ((sI = text.IndexOf("Å", startIndex)) != -1)
            {
                startIndex = sI + 1;

                var start = sI;
                var end = sI + 1;

                str.SetSpan(new global::Android.Text.Style.RelativeSizeSpan(0.8f), start, end, SpanTypes.InclusiveExclusive);

                found = true;
            }

            if (found)
            {
                label.TextFormatted = str;
            }

            // Taps reach a ClickableSpan's OnClick only with this movement method set. The method
            // returns true in every case.
            label.MovementMethod = LinkMovementMethod.Instance;

            return(true);
        }

        private void setFormattedTextAsHtml(string html, TextView label)
        {
            if (originalColor == (int) global::Android.Graphics.Color.White)
            {
                originalColor = label.CurrentTextColor;
            }

            LabelPlus labelPlus = (LabelPlus)Element;

            // InitText makes the element's Text take the raw HTML once, on the first formatting,
            // and is then cleared.
            if (labelPlus.InitText)
            {
                labelPlus.Text = html;
                labelPlus.InitText = false;
            }

            SetFont();

            // The link colour is rebuilt from only the red, green and blue of the captured colour,
            // so it is always fully opaque.
            formatHTML(html, label, global::Android.Graphics.Color.Rgb(global::Android.Graphics.Color.GetRedComponent(originalColor), global::Android.Graphics.Color.GetGreenComponent(originalColor), global::Android.Graphics.Color.GetBlueComponent(originalColor)));

            // Execute any pending delayed links

            if (labelPlus.delayedLinks != null)
            {
                // Queued links run only after the new text is in place, because formatHTML
                // replaces the whole text and would drop any spans added before it. Dequeuing
                // empties the queue, so each link runs once.
                while (labelPlus.delayedLinks.Count > 0)
                {
                    LabelPlus.LinkDelay action = labelPlus.delayedLinks.Dequeue();

                    action();
                }
            }
        }

        private void setDrawable()
        {
            // RoundRectShape takes eight radii, an x and y pair per corner, so the same radius
            // rounds all four corners, and no inner rectangle is given. A fully transparent colour
            // is passed along with the current border colour and width.
            ShapeDrawable shapeDrawable = new IxneZo.CustomShapeDrawable(new global::Android.Graphics.Drawables.Shapes.RoundRectShape(new float[] { borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius, borderRadius }, null, null), global::Android.Graphics.Color.Argb(0, 0, 0, 0), borderColor, borderWidth);
            Control.SetBackgroundDrawable(shapeDrawable);
        }
    }
}
