/*
 * Info panel for the history view. The base Body is hidden. Under the title sit a two-entry colour
 * key, with one swatch at the left edge and one at half the panel width, and below that a Year
 * label that SetYear fills.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoHistory : HomePageInfoWidgetBase
    {
        /// <summary>
        /// Shows the "&lt;year&gt;" placeholder until SetYear is first called.
        /// </summary>
        LabelPlus Year;
        public HomePageInfoHistory(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("preview.elementsKnownInYear"));

            // Phones use the heading font at three quarters of its size for the key, so a 20-point
            // heading gives 15-point key text. Tablets keep the full size.
            Font smallFont = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet) ? headingFont : headingFont.WithSize(headingFont.FontSize * 0.75);
            // Swatches are squares two text lines tall, so 15-point text gives 30-unit squares.
            // Labels share this height, so vertical centring lines them up with their swatch.
            double height = smallFont.FontSize * 2;

            //Key
            var notOnKey = new RelativeLayout();
            notOnKey.BackgroundColor = ElementWidget.ColourHistoryStateOff;
            Children.Add(notOnKey,
                GC_XamarinLib.RelativeConstraint.layout_alignLeft(Title),
                GC_XamarinLib.RelativeConstraint.layout_below(Title, Indent()),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelNotKnown = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.history.off"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelNotKnown,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(notOnKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(notOnKey),
                null,
                Constraint.Constant(height));

            var onKey = new RelativeLayout();
            onKey.BackgroundColor = ElementWidget.ColourHistoryStateOn;
            // Starts at half the parent width so both key entries share one row, with its top
            // following notOnKey.
            Children.Add(onKey,
                Constraint.RelativeToParent(parent => parent.Width / 2),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(notOnKey),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelKnown = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.history.on"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelKnown,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(onKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(onKey),
                null,
                Constraint.Constant(height));

            this.Body.IsVisible = false;

            Year = new LabelPlus() { Text = "<year>", Font = headingFont, TextColor = textColour, XAlign = TextAlignment.Start };
            // Placed below the key rather than below the hidden Body.
            Children.Add(Year,
                GC_XamarinLib.RelativeConstraint.layout_alignLeft(Title),
                GC_XamarinLib.RelativeConstraint.layout_below(notOnKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_match_parent_width(),
                null);

		}

        public void SetYear(int year)
        {
            // Joins the translated era prefix straight onto the number with no added space, so
            // 1669 gives the prefix followed by "1669".
            Year.FormattedTextHtml = GC_XamarinLib.i18n.Translate("detail.ad") + year.ToString();
        }
    }
}
