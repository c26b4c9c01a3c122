/*
 * Lays out a Trends heading, an up arrow, a clipped scroll list with one button per Trend value,
 * and a down arrow fixed to the bottom. Both arrows move the radio selection in the list by one
 * step. Each selection change that lands on a button scrolls that button into view. The RadioGroup
 * property exposes the group so that outside code can react to the chosen trend.
 */
using System;
using Xamarin.Forms;

using GC_XamarinLib;

using i18n = GC_XamarinLib.i18n;

namespace ObtaRo
{
    public class Trends : RelativeLayout, IRadioGroupContainer
    {
        /// <summary>
        /// Enum.GetValues returns these in declaration order here, because no value is set
        /// explicitly, so this order is the order of the buttons from top to bottom.
        /// </summary>
        public enum Trend
        {
            density,
            atomic_radius,
            electronegativity,
            melting_point,
            boiling_point,
            first_ionisation_energy,
            relative_supply_risk
        };

        Font ButtonFont, HeadingFont;
        RadioGroup OptionsGroup;

        // The scroll view
        ScrollViewPlus SV;

        // Button to select a trend
        class TrendButton : SelectorButton
        {
            /// <summary>
            /// The trend is passed to the base button along with its translated label.
            /// </summary>
            public TrendButton(Trend trend, Color textColour, Font buttonFont) : base(TrendToString(trend), textColour, buttonFont, 5, trend)
            {
            }
        }

        /// <summary>
        /// Maps each trend to a translated label. A value not covered by a case, such as an integer
        /// cast to Trend, returns null, so any new enum member needs a case here as well.
        /// </summary>
        public static string TrendToString(Trend trend)
        {
            switch (trend)
            {
                case Trend.density:
                    return i18n.Translate("factbox.density");
                case Trend.atomic_radius:
                    return i18n.Translate("preview.atomic_radius");
                case Trend.electronegativity:
                    // Phones get their own electronegativity string; every other device gets the
                    // hyphenated one.
                    return AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? i18n.Translate("atomic.electronegativity_phone") : i18n.Translate("atomic.electronegativity_hypenated");
                case Trend.melting_point:
                    return i18n.Translate("factbox.melt");
                case Trend.boiling_point:
                    return i18n.Translate("factbox.boil");
                case Trend.first_ionisation_energy:
                    return i18n.Translate("preview.ionisation_energy");
                case Trend.relative_supply_risk:
                    return i18n.Translate("preview.supply_risk");
            }
            return null;
        }

        public Trends(Color textColour, Font heading, Font buttonFont)
        {
            this.ButtonFont = buttonFont;
            this.HeadingFont = heading;

            var title = new LabelPlus { Text = i18n.Translate("preview.trends"), Font = HeadingFont, TextColor = textColour };
            Children.Add(title,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0)
            );
            
            // Both arrows are hidden from accessibility, so assistive tools reach the trend
            // buttons directly.
            var arrowUp = new SelectorButton("arrowUp.png", 20);
            arrowUp.BorderColor = Color.Gray;
            arrowUp.BorderWidth = 1;

            Children.Add(arrowUp,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(title, 2),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );
            // OptionsGroup is only assigned near the end of the constructor, but a click can
            // arrive only after construction, so the field is set by the time this runs.
            arrowUp.Clicked += (object sender, EventArgs e) => { OptionsGroup.MoveSelection(-1); };
            arrowUp.A11yEnabled = false;

            var arrowDown = new SelectorButton("arrowDown.png", 20);
            arrowDown.BorderColor = Color.Gray;
            arrowDown.BorderWidth = 1;

            // Pinned to the bottom of the parent using its own required height rather than being
            // placed below the list.
            Children.Add(arrowDown,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_align_parent_bottom(arrowDown.RequiredHeight()),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );
            arrowDown.Clicked += (object sender, EventArgs e) => { OptionsGroup.MoveSelection(1); };
            arrowDown.A11yEnabled = false;

            SV = new ScrollViewPlus();
            SV.IsClippedToBounds = true;
            
            // The height takes the up arrow's Y and height from the parent height, takes one more
            // arrow height for the down arrow, and subtracts two 2-unit gaps. For example, a
            // parent of 300 with the up arrow at Y 25 and 30 units tall gives 300 − 25 − 60 − 4 =
            // 211.
            Children.Add(SV,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(arrowUp, 2),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.RelativeToView(arrowUp,
                    (parent, sibling) => parent.Height - sibling.Y - sibling.Height * 2 - 4)
            );

            // The buttons stack vertically with 1 unit between them.
            var container = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1 };
            
            SV.Content = container;

            foreach (Trend trend in Enum.GetValues(typeof(Trend)))
            {
                var button = new TrendButton(trend, textColour, ButtonFont);
                container.Children.Add(button);
            }


            // The group is built only after the loop, so it holds all seven trend buttons in list
            // order.
            OptionsGroup = new RadioGroup(true, container.Children);

            OptionsGroup.RadioSelectionChanged += (RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection) =>
            {
                // A selection change may carry no new button, so the list scrolls only when there
                // is one to show.
                if (newSelection != null)
                {
                    SV.ScrollToShow(newSelection);
                }
            };
        }

        public RadioGroup RadioGroup
        {
            get { return OptionsGroup; }
        }
    }
}
