/*
 * Builds the filter panel: a title and a close cross at the top, a divider, and below them a
 * clipped scroller holding six option sections with a divider after each. Every section is a
 * full-width child placed below the view before it, so each vertical position depends on the one
 * above. The constructor subscribes a single handler to the radio group of each of the six
 * sections, so a selection in any of them closes the panel, as the cross does. Closing goes
 * through the parent, so this view must be hosted directly in a SlideInMenu.
 */
using System;

using Xamarin.Forms;

using GC_XamarinLib;

using i18n = GC_XamarinLib.i18n;

namespace ObtaRo
{
    // This is the view that appears when the filter menu button is pressed on the side menu
    public class FilterView : RelativeLayout
    {
        /// <summary>
        /// Left offset of the title, separator and scroller; their width helpers are given twice
        /// this value.
        /// </summary>
        private const double HorizontalIndent = 10;
        /// <summary>
        /// Read only while the constructor creates the dividers; Color is a struct, so assigning
        /// the field later does not recolour dividers already built.
        /// </summary>
        public Color DividerColour = Color.Gray;
        /// <summary>
        /// Gap kept between each divider and the views directly above and below it.
        /// </summary>
        private const double DividerSpacing = 5;
        public const double SpaceAfterHeading = 5;
        public const double ButtonPadding = 2;
        /// <summary>
        /// Thickness of every divider, used as each separator's constant height.
        /// </summary>
        public const double DividerHeight = 1;

        /// <summary>
        /// All six section fields are assigned once in the constructor and are public, so other
        /// code can reach each section after the panel is built.
        /// </summary>
        public TrendsPhone Trends;
        public ClassificationPhone Classification;
        public PeriodsPhone Periods;
        public GroupsPhone Groups;
        public Blocks Blocks;
        public TempGroupHistoryPhone TGH;

        /// <summary>
        /// The text colour and both fonts are passed on to each section, so the whole panel shares
        /// one style.
        /// </summary>
        public FilterView(Color textColour, Font headingFont, Font regularFont)
        {
            // On iOS phones the title and cross use a fixed top offset of 20; on every other
            // device they use AppGeneral.TopIndent.
            bool iOSPhone = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) && (Device.OS == TargetPlatform.iOS);

            // The title is 1.4 times the heading size; for example, a 20-point heading gives a
            // 28-point title.
            Font titleFont = headingFont.WithSize(headingFont.FontSize * 1.4);
            var title = new LabelPlus { Text = i18n.Translate("menus.filters"), Font = titleFont, TextColor = textColour };
            Children.Add(title,
                xConstraint: Constraint.Constant(HorizontalIndent),
                yConstraint: Constraint.Constant(iOSPhone ? 20 : AppGeneral.TopIndent),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            // The cross is a square 1.3 times the title font size, placed at the same top offset
            // as the title; a 28-point title gives a 36.4-unit square.
            var cross = new SelectorButton("cross", titleFont.FontSize, null) { A11y = i18n.Translate("buttons.cross") };
            cross.BackgroundColor = Color.Transparent;
            Children.Add(cross,
                xConstraint: RelativeConstraint.layout_align_parent_right(titleFont.FontSize, HorizontalIndent),
                yConstraint: Constraint.Constant(iOSPhone ? 20 : AppGeneral.TopIndent),
                widthConstraint: Constraint.Constant(titleFont.FontSize * 1.3),
                heightConstraint: Constraint.Constant(titleFont.FontSize * 1.3)
            );
            // The cross has no handling of its own here; it calls the same close path that a
            // section selection uses.
            cross.Clicked += HandleCrossClicked;

            // A divider the height of DividerHeight, DividerSpacing below the title, with the same
            // indent as the title.
            var separator = new RelativeLayout { BackgroundColor = this.DividerColour };
            Children.Add(separator,
                xConstraint: Constraint.Constant(HorizontalIndent),
                yConstraint: RelativeConstraint.layout_below(title, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2),
                heightConstraint: Constraint.Constant(DividerHeight)
            );

            var scroller = new ScrollViewPlus();
            // The scroller fills from the divider spacing below the separator to the bottom of this
            // view. Example: view height 600, separator at Y 40 and height 1 gives a scroller
            // height of 554.
            Children.Add(scroller,
                xConstraint: Constraint.Constant(HorizontalIndent),
                yConstraint: RelativeConstraint.layout_below(separator, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2),
                heightConstraint: Constraint.RelativeToView(separator,
                    (parent, sibling) => parent.Height - sibling.Y - sibling.Height - DividerSpacing)
            );

            // Each section and divider in this container is constrained below the view added just
            // before it, so reordering sections means updating the view named in the next
            // layout_below as well.
            var container = new RelativeLayout();

            // The first section is pinned to the top of the container at y 0.
            TGH = new TempGroupHistoryPhone(textColour, headingFont, regularFont);
            container.Children.Add(TGH,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            // Every divider has DividerSpacing on each side plus its own height, so each break
            // between sections adds 5 + 1 + 5 = 11 units.
            var separator0 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator0,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(TGH, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );

            Trends = new TrendsPhone(textColour, headingFont, regularFont);
            container.Children.Add(Trends,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator0, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            var separator1 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator1,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(Trends, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );

            Blocks = new Blocks(textColour, headingFont, regularFont, false);
            container.Children.Add(Blocks,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator1, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            var separator2 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator2,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(Blocks, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );


            Periods = new PeriodsPhone(textColour, headingFont, regularFont);
            container.Children.Add(Periods,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator2, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            var separator3 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator3,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(Periods, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );

            Groups = new GroupsPhone(textColour, headingFont, regularFont);
            container.Children.Add(Groups,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator3, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            var separator4 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator4,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(Groups, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );

            Classification = new ClassificationPhone(textColour, headingFont, regularFont, false);
            container.Children.Add(Classification,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator4, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width()
            );

            var separator5 = new RelativeLayout { BackgroundColor = this.DividerColour };
            container.Children.Add(separator5,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(Classification, DividerSpacing),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(DividerHeight)
            );


            // Has zero height, so it draws nothing; it is the lowest child, 10 units below the
            // last divider, and marks the bottom of the scrolled content.
            var box = new BoxView();

            container.Children.Add(box,
                xConstraint: Constraint.Constant(0),
                yConstraint: RelativeConstraint.layout_below(separator5, 10),
                widthConstraint: RelativeConstraint.layout_match_parent_width(),
                heightConstraint: Constraint.Constant(0)
            );

            // The container becomes the scroller's content only after every section and divider
            // has been added to it.
            scroller.Content = container;
            // Content scrolled past the scroller's area is clipped at its edges rather than drawn
            // over the header.
            scroller.IsClippedToBounds = true;

            // One shared handler serves all six radio groups; it ignores which group changed and
            // which buttons were involved.
            Trends.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
            Classification.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
            Periods.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
            Groups.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
            Blocks.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
            TGH.RadioGroup.RadioSelectionChanged += HandleRadioSelectionChanged;
        }

        /// <summary>
        /// Any change of selection in any section, including a change to no selection, closes the
        /// panel.
        /// </summary>
        private void HandleRadioSelectionChanged(RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection)
        {
            // Reusing the cross handler makes a selection close the menu exactly as the cross
            // does, with null EventArgs because the handler reads neither argument. The explicit
            // cast throws if Parent is not a SlideInMenu.
            HandleCrossClicked(this, null);
        }

        // The cross at the top right of the screen is clicked - hide the menu
        void HandleCrossClicked(object sender, EventArgs e)
        {
            ((SlideInMenu)Parent).Close();
        }
    }
}
