/*
 * Lays out a heading and eighteen numbered SelectorButtons, one for each Classification.Group
 * value, as a three-row grid of six inside a RelativeLayout, then puts all eighteen into one
 * RadioGroup exposed through a public field. Positions come from chained relative constraints. The
 * first button of each row sits at x 0 under the row above. Every other button sits to the right
 * of its neighbour and aligns its top with its row's first button. Moving the heading or a row's
 * first button therefore moves everything laid out after it.
 */
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	public class GroupsPhone : RelativeLayout
	{
		/// <summary>
		/// Assigned only at the end of the constructor, after every button exists, and given the
		/// buttons in order 1 to 18.
		/// </summary>
		public RadioGroup RadioGroup;
	
		public GroupsPhone(Color textColour, Font headingFont, Font buttonFont)
		{
			var headingLabel = new LabelPlus()
			{
				Text = i18n.Translate("preview.groups"),
				Font = headingFont,
				TextColor = textColour
			};

			// The heading is pinned to the layout's top-left corner, and the first button row
			// hangs off it.
			Children.Add(headingLabel, Constraint.Constant(0), Constraint.Constant(0));


			// Each button shows its number and gets an accessibility label made of the translated
			// group word followed by the same number. Width comes from ButtonWidth, and no height
			// constraint is given.
			var button1 = new SelectorButton("1", textColour, buttonFont, Classification.Group.Group1); button1.A11y = i18n.Translate("factbox.group") + " 1";
			// The first row starts at x 0 under the heading, with 5 passed to layout_below, while
			// the rest of the row chains rightwards from this button.
			Children.Add(button1, Constraint.Constant(0), RelativeConstraint.layout_below(headingLabel, 5), ButtonWidth());

			var button2 = new SelectorButton("2", textColour, buttonFont, Classification.Group.Group2); button2.A11y = i18n.Translate("factbox.group") + " 2";
			Children.Add(button2, RelativeConstraint.layout_toRightOf(button1), RelativeConstraint.layout_alignTop(button1), ButtonWidth());

			var button3 = new SelectorButton("3", textColour, buttonFont, Classification.Group.Group3); button3.A11y = i18n.Translate("factbox.group") + " 3";
			Children.Add(button3, RelativeConstraint.layout_toRightOf(button2), RelativeConstraint.layout_alignTop(button1), ButtonWidth());

			var button4 = new SelectorButton("4", textColour, buttonFont, Classification.Group.Group4); button4.A11y = i18n.Translate("factbox.group") + " 4";
			Children.Add(button4, RelativeConstraint.layout_toRightOf(button3), RelativeConstraint.layout_alignTop(button1), ButtonWidth());

			var button5 = new SelectorButton("5", textColour, buttonFont, Classification.Group.Group5); button5.A11y = i18n.Translate("factbox.group") + " 5";
			Children.Add(button5, RelativeConstraint.layout_toRightOf(button4), RelativeConstraint.layout_alignTop(button1), ButtonWidth());

			var button6 = new SelectorButton("6", textColour, buttonFont, Classification.Group.Group6); button6.A11y = i18n.Translate("factbox.group") + " 6";
			Children.Add(button6, RelativeConstraint.layout_toRightOf(button5), RelativeConstraint.layout_alignTop(button1), ButtonWidth());
			
			var button7 = new SelectorButton("7", textColour, buttonFont, Classification.Group.Group7); button7.A11y = i18n.Translate("factbox.group") + " 7";
			// The second row restarts at x 0 and hangs under button1 rather than the heading, with
			// 2 passed to layout_below. Buttons 8 to 12 align their tops with button7.
			Children.Add(button7, Constraint.Constant(0), RelativeConstraint.layout_below(button1, 2), ButtonWidth());

			var button8 = new SelectorButton("8", textColour, buttonFont, Classification.Group.Group8); button8.A11y = i18n.Translate("factbox.group") + " 8";
			Children.Add(button8, RelativeConstraint.layout_toRightOf(button7), RelativeConstraint.layout_alignTop(button7), ButtonWidth());

			var button9 = new SelectorButton("9", textColour, buttonFont, Classification.Group.Group9); button9.A11y = i18n.Translate("factbox.group") + " 9";
			Children.Add(button9, RelativeConstraint.layout_toRightOf(button8), RelativeConstraint.layout_alignTop(button7), ButtonWidth());

			var button10 = new SelectorButton("10", textColour, buttonFont, Classification.Group.Group10); button10.A11y = i18n.Translate("factbox.group") + " 10";
			Children.Add(button10, RelativeConstraint.layout_toRightOf(button9), RelativeConstraint.layout_alignTop(button7), ButtonWidth());
			
			var button11 = new SelectorButton("11", textColour, buttonFont, Classification.Group.Group11); button11.A11y = i18n.Translate("factbox.group") + " 11";
			Children.Add(button11, RelativeConstraint.layout_toRightOf(button10), RelativeConstraint.layout_alignTop(button7), ButtonWidth());

			var button12 = new SelectorButton("12", textColour, buttonFont, Classification.Group.Group12); button12.A11y = i18n.Translate("factbox.group") + " 12";
			Children.Add(button12, RelativeConstraint.layout_toRightOf(button11), RelativeConstraint.layout_alignTop(button7), ButtonWidth());
			
			var button13 = new SelectorButton("13", textColour, buttonFont, Classification.Group.Group13); button13.A11y = i18n.Translate("factbox.group") + " 13";
			// The third row repeats the pattern, taking its top from button7.
			Children.Add(button13, Constraint.Constant(0), RelativeConstraint.layout_below(button7, 2), ButtonWidth());

			var button14 = new SelectorButton("14", textColour, buttonFont, Classification.Group.Group14); button14.A11y = i18n.Translate("factbox.group") + " 14";
			Children.Add(button14, RelativeConstraint.layout_toRightOf(button13), RelativeConstraint.layout_alignTop(button13), ButtonWidth());

			var button15 = new SelectorButton("15", textColour, buttonFont, Classification.Group.Group15); button15.A11y = i18n.Translate("factbox.group") + " 15";
			Children.Add(button15, RelativeConstraint.layout_toRightOf(button14), RelativeConstraint.layout_alignTop(button13), ButtonWidth());

			var button16 = new SelectorButton("16", textColour, buttonFont, Classification.Group.Group16); button16.A11y = i18n.Translate("factbox.group") + " 16";
			Children.Add(button16, RelativeConstraint.layout_toRightOf(button15), RelativeConstraint.layout_alignTop(button13), ButtonWidth());

			var button17 = new SelectorButton("17", textColour, buttonFont, Classification.Group.Group17); button17.A11y = i18n.Translate("factbox.group") + " 17";
			Children.Add(button17, RelativeConstraint.layout_toRightOf(button16), RelativeConstraint.layout_alignTop(button13), ButtonWidth());

			var button18 = new SelectorButton("18", textColour, buttonFont, Classification.Group.Group18); button18.A11y = i18n.Translate("factbox.group") + " 18";
			Children.Add(button18, RelativeConstraint.layout_toRightOf(button17), RelativeConstraint.layout_alignTop(button13), ButtonWidth());


			// The array order, 1 to 18, is the order in which the RadioGroup receives the buttons.
			RadioGroup = new RadioGroup(true, new SelectorButton[] { button1, button2, button3, button4, button5, button6, button7, button8, button9, button10, button11, button12, button13, button14, button15, button16, button17, button18 });

		}


		/// <summary>
		/// Returns a new constraint on each call so that every button follows the parent's current
		/// width. Six buttons share the width minus 4. For example, a parent 364 wide gives (364 -
		/// 4) / 6 = 60 per button.
		/// </summary>
		Constraint ButtonWidth()
		{
			return Constraint.RelativeToParent(parent => (parent.Width - 4) / 6);
		}
	}
}
