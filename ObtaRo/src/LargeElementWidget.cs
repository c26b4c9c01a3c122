/*
 * Displays one chemical element as a tappable tile: a large symbol above its name, with the atomic
 * number in a bottom-left box and the relative atomic mass beside it. The constructor places the
 * four labels as fractions of the tile's height and width, then covers them with a transparent
 * button whose clicks are re-raised through Clicked. SetElement stores the summary, fills the
 * labels and calls UpdateAppearance, which colours the tile from the stored atomic number.
 * OnSizeAllocated rescales the fonts whenever the tile is resized.
 */
namespace ObtaRo
{
	using System;
	using Xamarin.Forms;
	using Xamarin;
	using Xamarin.Forms.Xaml;
	using GC_XamarinLib;
	using ObtaRo;
	
	public class LargeElementWidget : RelativeLayout
	{
		ElementSummary element;
		LabelPlus Name;
		LabelPlus Number;
		LabelPlus Symbol;
		LabelPlus Info;
		/// <summary>
		/// Static, so one value governs every tile; on Android it decides whether SetElement wraps
		/// the symbol in bold tags.
		/// </summary>
		public static bool isSet;
		SelectorButton clickButton;
		public EventHandler Clicked;
		
		public LargeElementWidget()
		{
			Name = new LabelPlus
			{
				Text = "Hydrogen",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-500"
			};
			
			Number = new LabelPlus
			{
				Text = "1",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-500",
				A11yDefault = false
			};
			
			Info = new LabelPlus
			{
				Text = "1.008",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-500",
				A11yDefault = false
			};
			
			Symbol = new LabelPlus
			{
				Text = "H",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-700",
				A11yDefault = false
			};
			
			// Vertical split for a tile 90 high: the symbol takes rows 0 to 40, the name 40 to 60,
			// and the number and info share 60 to the bottom.
			this.Children.Add (Symbol,
			                  Constraint.Constant (0),
			                  Constraint.Constant (0),
			                  RelativeConstraint.layout_match_parent_width (),
			                  Constraint.RelativeToParent(((parent) =>
			                                              {
				return parent.Height * 4 / 9;
			})));
			
			this.Children.Add (Name,
			                  Constraint.Constant (0),
			                  Constraint.RelativeToParent(((parent) =>
			                                              {
				return parent.Height * 4 / 9;
			})),
			                  RelativeConstraint.layout_match_parent_width (),
			                  Constraint.RelativeToParent (((parent) =>
			                                               {
				return parent.Height * 2 / 9;
			})));
			
			// The top is rounded and the height is the remainder, so the number box always ends
			// exactly at the tile's bottom; for height 100 the top is 67 and the height is 33.
			this.Children.Add (Number,
			                   Constraint.Constant (0),
			                   Constraint.RelativeToParent (((parent) => {
				return Math.Round(parent.Height * 2 / 3);
			})),
			                   Constraint.RelativeToParent((parent) => { return (parent.Width * 1 / 3); }),
			Constraint.RelativeToParent(((parent) => {
				return parent.Height - Math.Round(parent.Height * 2 / 3);
			})));
			
			
			// Fills the right two thirds beside the number box, taking its top and height from
			// Number so both stay on the same row.
			this.Children.Add (Info,
			                   Constraint.RelativeToParent((parent) => { return (parent.Width * 1 / 3); }),
			                   RelativeConstraint.layout_alignTop(Number),
			                   Constraint.RelativeToParent(((parent) => {
				return parent.Width * 2 / 3;
			})),
			                   RelativeConstraint.layout_match_height(Number));
			
			clickButton = new SelectorButton {BackgroundColor = Color.Transparent, BorderColor = Color.Transparent, BorderRadius=0, A11yDefault=false};
			
			
			// Added last so it sits above every label and receives taps anywhere on the tile.
			this.Children.Add(clickButton, Constraint.Constant (0),Constraint.Constant (0),
			                  RelativeConstraint.layout_match_parent_width (),
			                  RelativeConstraint.layout_match_parent_height ()
			                 );
			
			// Re-raises the tap with the tile, not the button, as sender.
			clickButton.Clicked += (sender, e) => {
				if (Clicked != null)
					Clicked (this, new EventArgs ());
			};
		}
		
		public void SetElement(ElementSummary summary)
		{
			// Kept so UpdateAppearance can read the atomic number later.
			this.element = summary;
			
			if (Device.OS == TargetPlatform.Android) {
				if(!isSet)
					Symbol.FormattedTextHtml = summary.symbol;
				else
					Symbol.FormattedTextHtml = "<b>"+summary.symbol+"</b>";
			}
			else {
				Symbol.Text = summary.symbol;
			}
			
			Number.FormattedTextHtml = summary.atomic_number.ToString();
			Name.FormattedTextHtml = summary.name;
			Info.FormattedTextHtml = summary.rel_atomic_mass_pres;
			
			UpdateAppearance();
		}
		/// <summary>
		/// Reads the element stored by SetElement, so call it only after SetElement has run.
		/// </summary>
		public void UpdateAppearance()
		{
			this.BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(element.atomic_number);
			
			Symbol.TextColor = Color.Black;
			Name.TextColor = Color.Black;
			Info.TextColor = Color.Black;
			Number.TextColor = Color.White;
			this.Number.BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNumberBackgroundColour(element.atomic_number);
		}
		
		protected override void OnSizeAllocated (double width, double height)
		{
			base.OnSizeAllocated (width, height);
			
			// The symbol font follows a third of the height and the other labels a ninth; for
			// height 90, AppGeneral.FontSize receives 30 and 10.
			Symbol.FontSize = AppGeneral.FontSize(height * 1 / 3);
			
			Number.FontSize = AppGeneral.FontSize(height * 1 / 9);
			Info.FontSize = Number.FontSize;
			Name.FontSize = Number.FontSize;
			
		}
	}
}
