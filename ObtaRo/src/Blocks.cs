using System;
using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// Panel with a heading and one button per block; the enum names equal the database's block
	/// values.
	/// </summary>
	public class Blocks : RelativeLayout
	{
		public enum Block { s, p, d, f };

		public RadioGroup RadioGroup;
		private bool oneRow;

		/// <summary>
		/// With oneRow the four buttons share a row, otherwise they sit two to a row.
		/// </summary>
		public Blocks(Color textColour, Font headingFont, Font buttonFont, bool oneRow)
		{
			this.oneRow = oneRow;
			Label headingLabel = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("factbox.block"),
				Font = headingFont,
				TextColor = textColour
			};
			Children.Add(headingLabel, Constraint.Constant(0), Constraint.Constant(0));

			SelectorButton[] buttons = new SelectorButton[4];
			for (int i = 0; i < buttons.Length; i++)
			{
				Block block = (Block)i;
				buttons[i] = new SelectorButton(block.ToString(), textColour, buttonFont, block);
				buttons[i].A11y = GC_XamarinLib.i18n.Translate("factbox.block") + " " + block;
				bool newRow = i == 0 || (!oneRow && i == 2);
				Children.Add(buttons[i],
					newRow ? Constraint.Constant(0) : GC_XamarinLib.RelativeConstraint.layout_toRightOf(buttons[i - 1], 2),
					i == 0 ? GC_XamarinLib.RelativeConstraint.layout_below(headingLabel, 5) : newRow ? GC_XamarinLib.RelativeConstraint.layout_below(buttons[0], 2) : GC_XamarinLib.RelativeConstraint.layout_alignTop(buttons[i - 1]),
					ButtonWidth());
			}

			RadioGroup = new RadioGroup(true, buttons);
		}

		Constraint ButtonWidth()
		{
			return Constraint.RelativeToParent(parent => (parent.Width - 6) / (oneRow ? 4 : 2));
		}
	}
}
