/*
 * Info panel that starts with a translated metal heading. SetMetal swaps in the classification's
 * title and HTML body from Headings, and leaves the current text alone when Headings returns null.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoMetal : HomePageInfoWidgetBase
    {
        public HomePageInfoMetal(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
			SetTitle(GC_XamarinLib.i18n.Translate("preview.metal"));
		}

		public void SetMetal(Classification.Metal metal)
		{
			var MetalHeadingData = Headings.GetClassification(metal);
			if (MetalHeadingData != null)
			{
				SetTitle(MetalHeadingData.Value.Title);
                // Every classification's body gets the same translated metalloid paragraph after a
                // blank line, then five breaks of trailing space.
                Body.FormattedTextHtml = MetalHeadingData.Value.Body + "<br><br>" + GC_XamarinLib.i18n.Translate("preview.metalloid_text") + "<br> <br> <br> <br> <br>";
                this.ForceLayout();
			}
		}
    }
}
