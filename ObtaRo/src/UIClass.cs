/*
 * Builds four bottom-panel layouts for choosing among trends, periods, metal classification, and
 * temperature or history. Each constructor adds a translated heading at the top-left, then a grid
 * of SelectorButtons tagged with enum values. The first button in each row sits at the left edge
 * below the row above. Later buttons in a row sit 2 units to the right of the previous one and
 * align to its top. After all buttons are added, the constructor collects them into the public
 * RadioGroup field, whose contents then match the buttons on screen.
 */
using System;

using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// Lays out seven trend buttons in three columns, in rows of 3, 3 and 1.
	/// </summary>
	public class TrendsPhone:RelativeLayout
	{
		/// <summary>
		/// Assigned only at the end of the constructor, so it stays null until every button has
		/// been placed.
		/// </summary>
		public RadioGroup RadioGroup;

		public TrendsPhone(Color textColour, Font headingFont, Font buttonFont)
		{
			Label headingLabel = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("preview.trends"),
				Font = headingFont,
				TextColor = textColour
			};
			// Only x and y are constrained, so the heading keeps its own measured size; the first
			// button row is positioned from its bottom edge.
			Children.Add(headingLabel,
				Constraint.Constant(0),
				Constraint.Constant(0)
			);

			SelectorButton b1 = new SelectorButton(Trends.TrendToString(Trends.Trend.electronegativity), textColour, buttonFont, Trends.Trend.electronegativity);
			// b1 anchors the first row 5 units below the heading, and b2 and b3 copy its top
			// rather than measuring from the heading themselves.
			Children.Add(b1,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel, 5),
						 ButtonWidth()
						 );

			SelectorButton b2 = new SelectorButton(Trends.TrendToString(Trends.Trend.atomic_radius), textColour, buttonFont, Trends.Trend.atomic_radius);
			Children.Add(b2,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b1, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b1),
						 ButtonWidth()
						 );

			SelectorButton b3 = new SelectorButton(Trends.TrendToString(Trends.Trend.density), textColour, buttonFont, Trends.Trend.density);
			Children.Add(b3,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b2, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b1),
						 ButtonWidth()
						 );

			SelectorButton b4 = new SelectorButton(Trends.TrendToString(Trends.Trend.boiling_point), textColour, buttonFont, Trends.Trend.boiling_point);
			// The second row is placed 2 units below b1, so its position depends on b1's laid-out
			// height.
			Children.Add(b4,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(b1, 2),
						 ButtonWidth()
						 );

			SelectorButton b5 = new SelectorButton(Trends.TrendToString(Trends.Trend.melting_point), textColour, buttonFont, Trends.Trend.melting_point);
			Children.Add(b5,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b4, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b4),
						 ButtonWidth()
						 );

			SelectorButton b6 = new SelectorButton(Trends.TrendToString(Trends.Trend.first_ionisation_energy), textColour, buttonFont, Trends.Trend.first_ionisation_energy);
			Children.Add(b6,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b5, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b4),
						 ButtonWidth()
						 );

			SelectorButton b7 = new SelectorButton(Trends.TrendToString(Trends.Trend.relative_supply_risk), textColour, buttonFont, Trends.Trend.relative_supply_risk);
			// b7 sits alone on the third row, leaving the other two columns empty.
			Children.Add(b7,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(b4, 2),
						 ButtonWidth()
						 );

			// Passes the buttons in reading order, left to right and top to bottom.
			RadioGroup = new RadioGroup(true,b1,b2,b3,b4,b5,b6,b7);
		}

		/// <summary>
		/// Returns a fresh constraint on each call, evaluated against the parent's current width at
		/// layout. For a 304-unit parent, (304 - 4) / 3 = 100, which leaves room for the two 2-unit
		/// gaps between three columns.
		/// </summary>
		Constraint ButtonWidth()
		{
			return (Constraint.RelativeToParent(parent=> (parent.Width-4) / 3));
		}
	}

	public class PeriodsPhone:RelativeLayout
	{
		public RadioGroup RadioGroup;

		/// <summary>
		/// Lays out nine buttons in a 3×3 grid: periods 1 to 7, followed by Lanthanides and
		/// Actinides.
		/// </summary>
		public PeriodsPhone(Color textColour, Font headingFont, Font buttonFont)
		{
			Label headingLabel = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("preview.periods"),
				Font = headingFont,
				TextColor = textColour
			};
			Children.Add(headingLabel,
				Constraint.Constant(0),
				Constraint.Constant(0)
			);

			SelectorButton b1 = new SelectorButton("1", textColour, buttonFont, Classification.Period.Period1);
			// The visible text is only a digit, so the accessibility text adds the translated word
			// for period in front of it.
			b1.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 1";
			Children.Add(b1,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel, 5),
						 ButtonWidth()
						 );

			SelectorButton b2 = new SelectorButton("2", textColour, buttonFont, Classification.Period.Period2);
			b2.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 2";
			Children.Add(b2,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b1, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b1),
						 ButtonWidth()
						 );

			SelectorButton b3 = new SelectorButton("3", textColour, buttonFont, Classification.Period.Period3);
			b3.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 3";
			Children.Add(b3,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b2, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b1),
						 ButtonWidth()
						 );

			SelectorButton b4 = new SelectorButton("4", textColour, buttonFont, Classification.Period.Period4);
			b4.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 4";
			Children.Add(b4,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(b1, 2),
						 ButtonWidth()
						 );

			SelectorButton b5 = new SelectorButton("5", textColour, buttonFont, Classification.Period.Period5);
			b5.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 5";
			Children.Add(b5,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b4, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b4),
						 ButtonWidth()
						 );

			SelectorButton b6 = new SelectorButton("6", textColour, buttonFont, Classification.Period.Period6);
			b6.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 6";
			Children.Add(b6,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b5, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b4),
						 ButtonWidth()
						 );

			SelectorButton b7 = new SelectorButton("7", textColour, buttonFont, Classification.Period.Period7);
			b7.A11y = GC_XamarinLib.i18n.Translate("factbox.period") + " 7";
			Children.Add(b7,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(b4, 2),
						 ButtonWidth()
						 );

			// The label comes from the enum member's name through ToString, not from a translation
			// lookup.
			SelectorButton b8 = new SelectorButton(Classification.Period.Lanthanides.ToString(), textColour, buttonFont, Classification.Period.Lanthanides);
			Children.Add(b8,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b7, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b7),
						 ButtonWidth()
						 );

			SelectorButton b9 = new SelectorButton(Classification.Period.Actinides.ToString(), textColour, buttonFont, Classification.Period.Actinides);
			Children.Add(b9,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b8, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b7),
						 ButtonWidth()
						 );

			// The group order matches the grid order, with periods 1–7 first and the two series
			// last.
			RadioGroup = new RadioGroup(true, b1, b2, b3, b4, b5, b6, b7, b8, b9);
		}

		/// <summary>
		/// Uses the same three-column width rule as the trends panel, so 304 units wide gives
		/// 100-unit buttons.
		/// </summary>
		Constraint ButtonWidth()
		{
			return (Constraint.RelativeToParent(parent => (parent.Width - 4) / 3));
		}
	}
	/// <summary>
	/// A panel on the bottom of the page that controls what data is shown for groups and periods
	/// </summary>
	public class ClassificationPhone:RelativeLayout
	{
		public RadioGroup RadioGroup;
		/// <summary>
		/// Chooses both how many buttons are created and how many columns ButtonWidth divides the
		/// width by.
		/// </summary>
		private bool hasMetalloids = false;

		public ClassificationPhone(Color textColour, Font headingFont, Font buttonFont, bool metalloids = false)
		{
			// Must be set before any button is added, because each button's width constraint reads
			// this field when it is evaluated.
			hasMetalloids = metalloids;
			Label headingLabel = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("general.classification"),
				Font = headingFont,
				TextColor = textColour
			};
			Children.Add(headingLabel,
				Constraint.Constant(0),
				Constraint.Constant(0)
			);

			SelectorButton b1 = new SelectorButton(GC_XamarinLib.i18n.Translate("preview.metal"), textColour, buttonFont, Classification.Metal.Metal);
			Children.Add(b1,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel, 5),
						 ButtonWidth()
						 );

			SelectorButton b2 = new SelectorButton(GC_XamarinLib.i18n.Translate("preview.nonmetal"), textColour, buttonFont, Classification.Metal.NonMetal);
			// Takes its vertical position from the heading, with the same 5-unit offset as b1, so
			// both buttons share one row.
			Children.Add(b2,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b1, 2),
						 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel,5),
						 ButtonWidth()
						 );

			// Without metalloids the panel holds two buttons; with them, a third is added to the
			// same row.
			if (!hasMetalloids)
			{
				RadioGroup = new RadioGroup(true, b1, b2);
			}
			else {
				SelectorButton b3 = new SelectorButton(GC_XamarinLib.i18n.Translate("preview.metalloids"), textColour, buttonFont, Classification.Metal.Metalloids);
				Children.Add(b3,
							 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b2, 2),
							 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel,5),
							 ButtonWidth()
							 );
				RadioGroup = new RadioGroup(true, b1, b2, b3);
			}
		}
		Constraint ButtonWidth()
		{
			// For a 302-unit parent, the width is (302 - 2) / 3 = 100 with metalloids and (302 -
			// 2) / 2 = 150 without.
			return (Constraint.RelativeToParent(parent => (parent.Width - 2) / (hasMetalloids ? 3 : 2) ));
		}
	}

	/// <summary>
	/// Offers two choices, temperature and history, on a single row below a combined heading.
	/// </summary>
	public class TempGroupHistoryPhone:RelativeLayout
	{
		public RadioGroup RadioGroup;
		
		public TempGroupHistoryPhone(Color textColour, Font headingFont, Font buttonFont)
		{
			Label headingLabel = new LabelPlus
			{
				Text = GC_XamarinLib.i18n.Translate("preview.temperature.temperature") +" / "+ GC_XamarinLib.i18n.Translate("panel.history"),
				Font = headingFont,
				TextColor = textColour
			};
			Children.Add(headingLabel,Constraint.Constant(0),Constraint.Constant(0));

			// The Temp and History actions attached here are the values SliderControl.Update
			// switches on.
			SelectorButton b1 = new SelectorButton(GC_XamarinLib.i18n.Translate("preview.temperature.temperature"), textColour, buttonFont, TempGroupHistory.Action.Temp);
			SelectorButton b3 = new SelectorButton(GC_XamarinLib.i18n.Translate("panel.history"), textColour, buttonFont, TempGroupHistory.Action.History);

			Children.Add(b1,
						 Constraint.Constant(0),
						 GC_XamarinLib.RelativeConstraint.layout_below(headingLabel, 5),
						 ButtonWidth()
						 );
			
			// b3 aligns to b1's top and sits 2 units to its right.
			Children.Add(b3,
						 GC_XamarinLib.RelativeConstraint.layout_toRightOf(b1, 2),
						 GC_XamarinLib.RelativeConstraint.layout_alignTop(b1),
						 ButtonWidth()
						 );

			// Only these two buttons are grouped, so the Groups action has no button on this
			// panel.
			RadioGroup = new RadioGroup(true, b1, b3);
		}

		Constraint ButtonWidth()
		{
			// For a 304-unit parent, (304 - 4) / 2 = 150 per button; the 2-unit gap brings the row
			// to 302 units.
			return (Constraint.RelativeToParent(parent => (parent.Width - 4) / 2));
		}
	}
}
