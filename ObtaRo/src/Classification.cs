using System;
using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// Tablet panel above the table with the classification, block, period and group choices side
	/// by side; each is a radio group of its own, built from the same panels the phone uses.
	/// </summary>
	public class Classification : RelativeLayout
	{
		public enum Metal { Metal, NonMetal, Metalloids };
		public enum Period { Period1 = 1, Period2, Period3, Period4, Period5, Period6, Period7, Lanthanides = 19, Actinides = 20 };
		public enum Group { Group1 = 1, Group2, Group3, Group4, Group5, Group6, Group7, Group8, Group9, Group10, Group11, Group12, Group13, Group14, Group15, Group16, Group17, Group18 };

		const double Spacing = 4;

		public RadioGroup RadioGroup;
		public RadioGroup PeriodGroup;
		public RadioGroup BlocksGroup;
		public RadioGroup GroupGroup;

		public Classification(Color textColour, Font headingFont, Font buttonFont)
		{
			var metals = new ClassificationPhone(textColour, headingFont, buttonFont);
			var blocks = new Blocks(textColour, headingFont, buttonFont, false);
			var periods = new PeriodsPhone(textColour, headingFont, buttonFont);
			var groups = new GroupsPhone(textColour, headingFont, buttonFont);

			// Columns take 3, 2, 3 and 4 twelfths of the width, left to right.
			double left = 0;
			foreach (var (panel, twelfths) in new (View, double)[] { (metals, 3), (blocks, 2), (periods, 3), (groups, 4) })
			{
				double x = left;
				Children.Add(panel,
					Constraint.RelativeToParent(parent => parent.Width * x / 12),
					Constraint.Constant(0),
					Constraint.RelativeToParent(parent => parent.Width * twelfths / 12 - Spacing));
				left += twelfths;
			}

			RadioGroup = metals.RadioGroup;
			BlocksGroup = blocks.RadioGroup;
			PeriodGroup = periods.RadioGroup;
			GroupGroup = groups.RadioGroup;
		}

		/// <summary>
		/// A heading line and the three rows of buttons the tallest column (periods, groups) needs.
		/// </summary>
		public static double MinimumRequiredHeight(Font headingFont, Font buttonFont)
		{
			return headingFont.FontSize * 1.2 + 5 + 3 * SelectorButton.CalculateHeightForTextOnlyButton(buttonFont) + 2 * 2;
		}
	}
}
