/*
 * Abstract RelativeLayout base for home page info panels. The constructor stores the fonts,
 * container and device type, then creates a title label and a body label. It places the title at
 * the indent from the top-left and the body aligned below it, both as wide as the parent less the
 * indent on each side. Tablets get a heading 1.3 times larger and an indent of 15 rather than 5.
 * Subclasses change the title through SetTitle.
 */
using Xamarin.Forms;

namespace ObtaRo{
	public abstract class HomePageInfoWidgetBase : RelativeLayout{
		private const double IndentTablet = 15;
		private const double IndentPhone = 5;
		
		

		public const double  HorizontalPadding = 4;
		protected Layout TopContainer;
		protected Xamarin.Forms.Font RegularFont;
		protected Xamarin.Forms.Font HeadingFont;
		
		protected AppGeneral.DeviceType DeviceType;
		
		protected LabelPlus Title;
		protected LabelPlus Body;
		
		
		public HomePageInfoWidgetBase(Layout topContainer,Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType) {
			BackgroundColor = AppGeneral.HomePageInfoBackground;

			HeadingFont = headingFont;
			RegularFont = regularFont;
			TopContainer = topContainer;
			DeviceType =  deviceType;

			if (deviceType == AppGeneral.DeviceType.Tablet) {
				// A heading size of 20, for example, becomes 26.
				var actualHeadingFont = HeadingFont.WithSize(HeadingFont.FontSize * 1.3);
				Title = new LabelPlus { Text = "Title", Font = actualHeadingFont, TextColor = textColour};
				// The body starts as ten line breaks until a subclass replaces its text.
				Body = new LabelPlus { Text = "\n" + " \n" + " \n" + " \n" + " \n" + " \n" + " \n"
				+ " \n" + " \n" + " \n", Font = regularFont, TextColor = textColour};
			} else{
				Title = new LabelPlus { Text = "Title", Font = headingFont, TextColor = textColour};
				Body = new LabelPlus { Text = "\n" + " \n" + " \n" + " \n" + " \n" + " \n" + " \n"
				+ " \n" + " \n" + " \n", Font = regularFont, TextColor = textColour};
			}
			

			Body.LineBreakMode = LineBreakMode.WordWrap;
			Body.HorizontalOptions = LayoutOptions.StartAndExpand;
			Body.VerticalOptions = LayoutOptions.FillAndExpand;

			Body.HeightRequest = 1000;

			// The width is the parent width minus twice the indent, so on a tablet it is 30
			// narrower than the parent.
			Children.Add(Title, Constraint.Constant(Indent()),Constraint.Constant(Indent()),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(Indent()*2));
			Children.Add(Body, GC_XamarinLib.RelativeConstraint.layout_alignLeft(Title), 
				GC_XamarinLib.RelativeConstraint.layout_below(Title),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(Indent()*2));
		}

		/// <summary>
		/// Both label positions and widths depend on this value, so changing it moves the title and
		/// body together.
		/// </summary>
		protected double Indent(){
			if (DeviceType == AppGeneral.DeviceType.Tablet){
				return IndentTablet;
			} 
			return IndentPhone;
		}
		
		protected void SetTitle(string title){
			// This replaces the placeholder "Title" text set in the constructor.
			Title.FormattedTextHtml = title;
		}
	}
}
