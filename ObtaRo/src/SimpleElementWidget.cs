/*
 * Draws a small element tile: a coloured outer edge, a near-black frame inset by one unit, and an
 * inner area inset by a tenth on each side. The inner area stacks the symbol over the atomic
 * number. A transparent button over it turns taps into the Clicked callback. SetElement, Hide and
 * Show change what the tile shows and whether it responds.
 */
using System;
using Xamarin.Forms;

namespace ObtaRo
{
	public class SimpleElementWidget : RelativeLayout
	{
		public bool ClickEnabled
		{
			set
			{
				// The handler is removed before it is added, so it is attached at most once,
				// whether or not the constructor's subscription is still in place.
				button.Clicked -= ClickHandler;
				if (value) button.Clicked += ClickHandler;
			}
		}
		private LabelPlus Name, Number;
		private RelativeLayout BlackBorder, Content;
		SelectorButton button;
		/// <summary>
		/// A public field, so assigning it replaces any earlier handler instead of adding to it.
		/// </summary>
		public EventHandler Clicked;
		private void ClickHandler(object sender, EventArgs e)
		{
			if (Clicked != null) Clicked(this, new EventArgs());
		}
		public SimpleElementWidget()
		{
			BackgroundColor = ElementExplorer.BorderColour;

			BlackBorder = new RelativeLayout()
			{
				BackgroundColor = AppGeneral.PracticallyBlack
			};

			Content = new RelativeLayout();

			Name = new LabelPlus()
			{
				InitText = true,
				Text =  "He",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-700",
				TextColor = Color.Black
			};

			Number = new LabelPlus()
			{
				InitText = true,
				Text =  "1",
				XAlign = TextAlignment.Center,
				YAlign = TextAlignment.Center,
				FontFamily = "MuseoSans-700",
				TextColor = Color.White
			};

			double borderWidth = 1;
			Children.Add(BlackBorder,
				Constraint.Constant(borderWidth), Constraint.Constant(borderWidth),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(2*borderWidth),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_height(2*borderWidth));


			// With a frame 100 wide, the inner area starts 10 in and is 80 wide; the same holds
			// vertically.
			double contentIndentProportion = 0.1;
			BlackBorder.Children.Add(Content,
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						return parent.Width * contentIndentProportion;
					}),
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						return parent.Height * contentIndentProportion;
					}),
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						return parent.Width * (1 - 2 * contentIndentProportion);	
					}),
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						return parent.Height * (1 - 2 * contentIndentProportion);
					}));

			Content.Children.Add(Name,
				Constraint.Constant(0), Constraint.Constant(0),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(),
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						// Font sizes are set inside the height constraints so they follow the
						// inner height on each layout. With an inner height of 90, the symbol is
						// 60 high with font 40 and the number 30 high with font 20, filling all
						// 90.
						Name.FontSize = parent.Height * 4 / 9;
						return parent.Height * 6 / 9;
					}));

			Content.Children.Add(Number,
				Constraint.Constant(0), GC_XamarinLib.RelativeConstraint.layout_below(Name),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(),
				Constraint.RelativeToParent(delegate(RelativeLayout parent)
					{
						Number.FontSize = parent.Height * 2 / 9;
						return parent.Height*3/9;
					}));

			// Added last, so it sits above both labels and receives the taps.
			button = new SelectorButton(){ BackgroundColor = Color.Transparent };
			Content.Children.Add(button,
				Constraint.Constant(0), Constraint.Constant(0),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_width(),
				GC_XamarinLib.RelativeConstraint.layout_match_parent_height());
			button.Clicked += ClickHandler;
		}
		public void SetElement(int atomicNumber)
		{
			// An unknown number leaves the previous symbol and accessibility text in place, while
			// the number label is always updated.
			if (AppGeneral.ElementSummaries.ContainsKey(atomicNumber)) { Name.FormattedTextHtml = AppGeneral.ElementSummaries[atomicNumber].symbol; button.A11y = AppGeneral.ElementSummaries[atomicNumber].name; }
			Number.FormattedTextHtml = atomicNumber.ToString();


			Name.BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(atomicNumber);
			Number.BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNumberBackgroundColour(atomicNumber);
			// This replaces the border colour set in the constructor with the name background.
			BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(atomicNumber);
			IsVisible = true;
			// Opacity is not touched here, so a tile hidden by Hide stays transparent until Show.
			IsEnabled = true;
		}
		public void SetBorderColour(Color colour)
		{

		}
		public void Hide()
		{
			// Stopping any running animation named fade first keeps it from changing Opacity after
			// it is set to zero.
			this.AbortAnimation("fade");
			Opacity = 0;
			IsVisible = false;
			IsEnabled = false;
		}
		public void Show()
		{
			Opacity = 1;
			IsVisible = true;
			IsEnabled = true;
		}
	}
}
