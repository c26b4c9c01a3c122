/*
 * Info panel that starts with a translated trends heading. SetTrend swaps in the trend's title and
 * HTML body from Headings, and leaves the current text alone when Headings returns null.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoTrends : HomePageInfoWidgetBase
    {
        public HomePageInfoTrends(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("preview.trends"));
        }

		public void SetTrend(Trends.Trend trend)
		{
			var TrendHeadingData = Headings.GetTrend(trend);
			if (TrendHeadingData != null)
			{
				SetTitle(TrendHeadingData.Value.Title);
                // The five trailing breaks add blank space below the text inside the panel.
                Body.FormattedTextHtml = TrendHeadingData.Value.Body + "<br> <br> <br> <br> <br>";
                this.ForceLayout();
			}
		}
    }
}
