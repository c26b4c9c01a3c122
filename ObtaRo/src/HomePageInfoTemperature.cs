/*
 * Info panel for the temperature view. The base Body is hidden and replaced by a colour key for
 * the solid, liquid, gas and unknown states, laid out in two rows of two, with the second column
 * starting at half the panel width. Under the key, two grey boxes split the remaining width and
 * fill the height down to one indent above the bottom. The constructor only builds this layout.
 * SetTemp later fills both boxes from a single Kelvin value and the user's temperature mode.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoTemperature : HomePageInfoWidgetBase
    {
        /// <summary>
        /// Left box, which SetTemp fills with the rounded Kelvin value whatever the mode.
        /// </summary>
        LabelPlus Kelvin;
        /// <summary>
        /// Right box. Despite its name, it shows Fahrenheit when the user setting is F.
        /// </summary>
        LabelPlus Celsius;
        public HomePageInfoTemperature(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("preview.temperature.temperature"));
            this.Body.IsVisible = false;

            // Phones shrink the heading font to three quarters for the key and the boxes, so a
            // 20-point heading becomes 15 points. Tablets keep the full size.
            Font smallFont = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet) ? headingFont : headingFont.WithSize(headingFont.FontSize * 0.75);
            // Every swatch is a square two text lines tall, and each label shares that height so
            // its vertical centring lines it up with its swatch. Both key rows depend on this
            // value.
            double height = smallFont.FontSize * 2;

            //Key
            var solidKey = new RelativeLayout();
            solidKey.BackgroundColor = ElementWidget.ColourMatterStateSolid;
            Children.Add(solidKey,
                GC_XamarinLib.RelativeConstraint.layout_alignLeft(Title),
                GC_XamarinLib.RelativeConstraint.layout_below(Title, Indent()),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelSolid = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.temperature.solid"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelSolid,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(solidKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(solidKey),
                null,
                Constraint.Constant(height));

            var liquidKey = new RelativeLayout();
            liquidKey.BackgroundColor = ElementWidget.ColourMatterStateLiquid;
            // The second column starts at mid-width, and its top follows solidKey so the row stays
            // level.
            Children.Add(liquidKey,
                Constraint.RelativeToParent(parent => parent.Width / 2),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(solidKey),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelLiquid = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.temperature.liquid"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelLiquid,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(liquidKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(liquidKey),
                null,
                Constraint.Constant(height));

            var gasKey = new RelativeLayout();
            gasKey.BackgroundColor = ElementWidget.ColourMatterStateGas;
            // Opens the second key row, one indent below the first, in the left column.
            Children.Add(gasKey,
                GC_XamarinLib.RelativeConstraint.layout_alignLeft(solidKey),
                GC_XamarinLib.RelativeConstraint.layout_below(solidKey, Indent()),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelGas = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.temperature.gas"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelGas,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(gasKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(gasKey),
                null,
                Constraint.Constant(height));

            var unknownKey = new RelativeLayout();
            unknownKey.BackgroundColor = ElementWidget.ColourMatterStateUnknown;
            // This is placed below solidKey rather than liquidKey; both rows line up only while
            // every swatch has the same height.
            Children.Add(unknownKey,
                Constraint.RelativeToParent(parent => parent.Width / 2),
                GC_XamarinLib.RelativeConstraint.layout_below(solidKey, Indent()),
                Constraint.Constant(height),
                Constraint.Constant(height));

            var labelUnknown = new LabelPlus() { Text = GC_XamarinLib.i18n.Translate("preview.temperature.unknown"), Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Start, YAlign = TextAlignment.Center };
            Children.Add(labelUnknown,
                GC_XamarinLib.RelativeConstraint.layout_toRightOf(unknownKey, Indent()),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(unknownKey),
                null,
                Constraint.Constant(height));


            Kelvin = new LabelPlus() { Text = "K", Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Center, YAlign = TextAlignment.Center, BackgroundColor = AppGeneral.HomeBackgroundGrey };
            // Width runs from gasKey's X to one indent short of mid-width, where Celsius begins.
            // Height runs from one indent below gasKey to one indent above the panel's bottom. For
            // example, with parent 400×300, gasKey at Y 80 and height 30, X 10 and indent 10, the
            // width is 400/2−10−10 = 180 and the top is 120. The height is 300−20−110 = 170, so
            // the box ends at 290.
            Children.Add(Kelvin,
                GC_XamarinLib.RelativeConstraint.layout_alignLeft(Title),
                GC_XamarinLib.RelativeConstraint.layout_below(gasKey, Indent()),
                Constraint.RelativeToView(gasKey, (parent, sibling) => parent.Width / 2 - sibling.X - Indent()),
                Constraint.RelativeToView(gasKey, (parent, sibling) => parent.Height - 2*Indent() - (sibling.Y + sibling.Height))
            );

            Celsius = new LabelPlus() { Text = "C", Font = smallFont, TextColor = textColour, XAlign = TextAlignment.Center, YAlign = TextAlignment.Center, BackgroundColor = AppGeneral.HomeBackgroundGrey };
            // Starts at mid-width and ends one indent from the right edge. Its top and height are
            // copied from Kelvin so the two boxes stay level and equal in height.
            Children.Add(Celsius,
                Constraint.RelativeToParent(parent => parent.Width / 2),
                GC_XamarinLib.RelativeConstraint.layout_alignTop(Kelvin),
                Constraint.RelativeToParent(parent => (parent.Width / 2) - Indent()),
                GC_XamarinLib.RelativeConstraint.layout_match_height(Kelvin)
            );
        }

        public void SetTemp(double temperatureInKelvin)
        {
            // The "{0:0}" format rounds to a whole number before negativeNumber is applied and the
            // translated unit suffix is appended. For example, 273.15 K gives "273" in the Kelvin
            // box.
            if (UserSettings.Instance.TempMode == TemperatureMode.F)
                Celsius.FormattedTextHtml = AppGeneral.negativeNumber(string.Format("{0:0}", AppGeneral.KelvinToFahrenheit(temperatureInKelvin))) + GC_XamarinLib.i18n.Translate("menus.settings.fahrenheit");
            else
                Celsius.FormattedTextHtml = AppGeneral.negativeNumber(string.Format("{0:0}", AppGeneral.KelvinToCelsius(temperatureInKelvin))) + GC_XamarinLib.i18n.Translate("menus.settings.celsius");

            // Kelvin is set last and does not depend on the temperature mode.
            Kelvin.FormattedTextHtml = AppGeneral.negativeNumber(string.Format("{0:0}", temperatureInKelvin)) + GC_XamarinLib.i18n.Translate("menus.settings.kelvin");
        }
    }
}
