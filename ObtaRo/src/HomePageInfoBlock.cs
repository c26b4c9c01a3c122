/*
 * Info panel that starts with a translated block heading. SetBlock swaps in the block's title and
 * HTML body from Headings, and leaves the current text alone when Headings returns null.
 */
using Xamarin.Forms;


namespace ObtaRo
{
    public class HomePageInfoBlock : HomePageInfoWidgetBase
    {
        public HomePageInfoBlock(Layout topContainer, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
            : base(topContainer, textColour, headingFont, regularFont, deviceType)
        {
            SetTitle(GC_XamarinLib.i18n.Translate("factbox.block"));
        }

		public void SetBlock(Blocks.Block block)
		{
			var BlockHeadingData = Headings.GetBlock(block);
			if (BlockHeadingData != null)
			{
				SetTitle(BlockHeadingData.Value.Title);
                // The five trailing breaks add blank space below the text inside the panel.
                Body.FormattedTextHtml = BlockHeadingData.Value.Body + "<br> <br> <br> <br> <br>";
                this.ForceLayout();
			}
		}
    }
}
