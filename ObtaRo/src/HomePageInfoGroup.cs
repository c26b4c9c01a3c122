/*
 * Info panel that starts with a translated group heading. SetGroup swaps in the group's title and
 * HTML body from Headings, and leaves the current text alone when Headings returns null.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoGroup : HomePageInfoWidgetBase
    {
        public HomePageInfoGroup(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("factbox.group"));
        }

		public void SetGroup(int group)
		{
			var GroupHeadingData = Headings.GetGroup(group);
			if (GroupHeadingData != null)
			{
				SetTitle(GroupHeadingData.Value.Title);
                // The five trailing breaks add blank space below the text inside the panel.
                Body.FormattedTextHtml = GroupHeadingData.Value.Body + "<br> <br> <br> <br> <br>";
                this.ForceLayout();
			}
		}
    }
}
