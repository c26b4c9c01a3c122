using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace GC_XamarinLib
{
    /// <summary>
    /// Use an Achor when you want to anchor a position somewhere
    /// that is invisible. Useful for adding preditably positioned
    /// things to RelativeLayout.
    /// </summary>
    public class Anchor : View
    {
        public Anchor()
        {
            // Zero size, so the anchor takes no visible space but still has a position siblings
            // can refer to.
            this.HeightRequest = 0;
            this.WidthRequest = 0;
        }
    } // Anchor
}
