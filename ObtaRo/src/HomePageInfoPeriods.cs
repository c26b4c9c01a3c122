/*
 * Info panel that starts with a translated period heading. SetPeriod swaps in the period's title
 * and HTML body from Headings, and leaves the current text alone when Headings returns null.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoPeriods : HomePageInfoWidgetBase
    {
        public HomePageInfoPeriods(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("factbox.period"));
        }

		public void SetPeriod(Classification.Period period)
		{
			var PeriodHeadingData = Headings.GetPeriod(period);
			if (PeriodHeadingData != null)
			{
				SetTitle(PeriodHeadingData.Value.Title);
                // The five trailing breaks add blank space below the text inside the panel.
                Body.FormattedTextHtml = PeriodHeadingData.Value.Body + "<br> <br> <br> <br> <br>";
                this.ForceLayout();
			}
		}
    }
}
