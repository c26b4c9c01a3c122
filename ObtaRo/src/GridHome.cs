/*
 * Builds a full-screen table-of-elements screen with a title, a home cross on phones only, two
 * button bars in one shared spot beside the title, a GridTable of every element summary below
 * them, and an overlay layer that starts hidden. The screen switches between a default bar
 * (Elements, Filters and data) and a row-selection bar (Clear all, Select all, Done). Entering
 * selection applies the shared FilterSettings and turns row selection on; Done narrows the table
 * to the selected rows and returns to the default bar. The filters slide-in menu edits that same
 * FilterSettings object, and when it closes the settings are applied to the table again. The cross
 * and the back action both close the SlideInMenu that this view expects as its Parent.
 */
using System;
using GC_XamarinLib;
using Xamarin.Forms;
using System.Collections.Generic;

namespace ObtaRo
{
    public class GridHome : RelativeLayout
    {
        /// <summary>
        /// Left and right margin of the title, also used as the gap between neighbouring menu
        /// buttons.
        /// </summary>
        public const double HorizontalIndent = 10;
        /// <summary>
        /// Width of the Elements and Filters buttons in the default bar.
        /// </summary>
        public const int largeButtonWidth = 116;
        /// <summary>
        /// Width of the Done, Select all and Clear all buttons in the selection bar.
        /// </summary>
        public const int smallButtonWidth = 100;

        private LabelPlus Title;
        private RelativeLayout MainMenuContainer;
        private RelativeLayout ElementsMenuContainer;
        private SelectorButton Cross;
        private GridTable Table;
        private RelativeLayout Overlays;
        private RelativeLayout MainScreen;
        private Color TextColour;
        private Font HeadingFont;
        private Font RegularFont;
        private Font LargeHeading;
        private SelectorButton filtersButton;
        private SelectorButton elementsButton;
        private SelectorButton doneButton;
        private SelectorButton clearAllButton;
        private SelectorButton selectAllButton;
        private SlideInMenu FiltersMenu;
        /// <summary>
        /// One settings object for the life of this screen. TableFilterView edits it and
        /// Table.ApplySettings reads it, so filter choices are kept between openings of the filters
        /// menu.
        /// </summary>
        private TableFilterView.Settings FilterSettings = new TableFilterView.Settings ();

        public GridHome (Color textColour, Font headingFont, Font regularFont)
        {
            TextColour = textColour;
            HeadingFont = headingFont;
            RegularFont = regularFont;
            // The large heading is 1.4 times the heading size; for example, a 20-point heading
            // gives 28. The cross size below is based on this value.
            LargeHeading = headingFont.WithSize (headingFont.FontSize * 1.4);
            // isIPhone is true only for phones running iOS, so the top offset of 20 applies there
            // and other devices use AppGeneral.TopIndent.
            bool isIPhone = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone && Device.OS == TargetPlatform.iOS);

            MainScreen = new RelativeLayout ();
            Children.Add (MainScreen, Constraint.Constant (0), Constraint.Constant (0),
                RelativeConstraint.layout_match_parent_width (), RelativeConstraint.layout_match_parent_height ());

            Overlays = new RelativeLayout { };
            Children.Add (Overlays, Constraint.Constant (0), Constraint.Constant (0),
                RelativeConstraint.layout_match_parent_width (), RelativeConstraint.layout_match_parent_height ());
            Overlays.IsVisible = false;

            Title = new LabelPlus () {
                Text = i18n.Translate ("grid.tableMode"),
                TextColor = textColour,
                Font = LargeHeading 
            };
            MainScreen.Children.Add (Title, Constraint.Constant (HorizontalIndent),
                Constraint.Constant (isIPhone ? 20 : AppGeneral.TopIndent)); 

            // Side length of the cross button, 1.3 times the large heading size; for example, 28
            // gives 36.4. On phones it also sets how much width the menu bars leave free for the
            // cross.
            var crossButtonSize = LargeHeading.FontSize * 1.3;
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) {
                Cross = new SelectorButton ("home", LargeHeading.FontSize);
                Cross.A11y = i18n.Translate ("buttons.home");
                Cross.BackgroundColor = Color.Transparent;
                MainScreen.Children.Add (Cross, RelativeConstraint.layout_align_parent_right(LargeHeading.FontSize, HorizontalIndent),
                    Constraint.Constant (isIPhone ? 20 : AppGeneral.TopIndent),
                    Constraint.Constant (crossButtonSize), Constraint.Constant (crossButtonSize));
                    
                // Closing relies on Parent being a SlideInMenu. The cast fails if this view is
                // hosted by any other layout.
                Cross.Clicked += (sender, e) => 
                {
                    ((SlideInMenu)Parent).Close ();
                };
            }


            MainMenuContainer = new RelativeLayout ();
            ElementsMenuContainer = new RelativeLayout ();
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) {
                // On phones both bars start at x = 0 at the title's top edge and are sized from
                // the parent width, with the cross size plus two indents passed as the margin.
                // They overlap, and only one of them is visible at a time.
                MainScreen.Children.Add (MainMenuContainer, Constraint.Constant (0), RelativeConstraint.layout_alignTop (Title),
                    RelativeConstraint.layout_match_parent_width(crossButtonSize + HorizontalIndent * 2), null);
                MainScreen.Children.Add (ElementsMenuContainer, Constraint.Constant (0), RelativeConstraint.layout_alignTop (Title),
                    RelativeConstraint.layout_match_parent_width(crossButtonSize + HorizontalIndent * 2), null);
            } else {
                // On larger devices both bars sit to the right of the title. Their width is the
                // parent width minus the title width minus two indents; for example, 768 − 200 −
                // 20 = 548.
                MainScreen.Children.Add (MainMenuContainer, RelativeConstraint.layout_toRightOf (Title), RelativeConstraint.layout_alignTop (Title),
                    Constraint.RelativeToView(Title, (parent, sibling) => {
                        return parent.Width - sibling.Width - HorizontalIndent * 2; 
                    }), null);
                MainScreen.Children.Add (ElementsMenuContainer, RelativeConstraint.layout_toRightOf (Title), RelativeConstraint.layout_alignTop (Title),
                    Constraint.RelativeToView(Title, (parent, sibling) => {
                        return parent.Width - sibling.Width - HorizontalIndent * 2; 
                    }), null);
            }

            filtersButton = new SelectorButton (i18n.Translate ("grid.filtersAndData"), TextColour, RegularFont);
            var filtersButtonWidth = (double)largeButtonWidth;
            filtersButton.WidthRequest = filtersButtonWidth;
            // The default bar is built from the right: Filters is aligned to the right edge, and
            // Elements is placed to its left, offset by its own width plus one indent.
            MainMenuContainer.Children.Add (filtersButton, RelativeConstraint.layout_align_parent_right (filtersButtonWidth),
                null, Constraint.Constant (filtersButtonWidth), null);
            filtersButton.Clicked += HandleFiltersButtonClicked;

            elementsButton = new SelectorButton (i18n.Translate ("grid.elements"), TextColour, RegularFont);
            var elementsButtonWidth = (double)largeButtonWidth;
            elementsButton.WidthRequest = elementsButtonWidth;
            MainMenuContainer.Children.Add (elementsButton, RelativeConstraint.layout_toLeftOf (filtersButton, elementsButtonWidth + HorizontalIndent),
                null, Constraint.Constant (elementsButtonWidth), null);
            elementsButton.Clicked += HandleElementsButtonClicked;

            // The selection bar follows the same right-to-left scheme: Done at the right edge,
            // then Select all, then Clear all. Each button is 100 wide with one indent between
            // them.
            doneButton = new SelectorButton (i18n.Translate ("menus.settings.done"), TextColour, RegularFont);
            var doneButtonWidth = (double)smallButtonWidth;
            doneButton.WidthRequest = doneButtonWidth;
            ElementsMenuContainer.Children.Add (doneButton, RelativeConstraint.layout_align_parent_right (doneButtonWidth),
                null, Constraint.Constant (doneButtonWidth), null);
            doneButton.Clicked += HandleDoneClicked;

            selectAllButton = new SelectorButton (i18n.Translate ("grid.selectAll"), TextColour, RegularFont);
            var selectAllButtonWidth = (double)smallButtonWidth;
            selectAllButton.WidthRequest = selectAllButtonWidth;
            ElementsMenuContainer.Children.Add (selectAllButton, RelativeConstraint.layout_toLeftOf (doneButton, selectAllButtonWidth + HorizontalIndent),
                null, Constraint.Constant (selectAllButtonWidth), null);
            selectAllButton.Clicked += HandleSelectAllClicked;

            clearAllButton = new SelectorButton (i18n.Translate ("grid.clearAll"), TextColour, RegularFont);
            var clearAllButtonWidth = (double)smallButtonWidth;
            clearAllButton.WidthRequest = clearAllButtonWidth;
            ElementsMenuContainer.Children.Add (clearAllButton, RelativeConstraint.layout_toLeftOf (selectAllButton, clearAllButtonWidth + HorizontalIndent),
                null, Constraint.Constant (clearAllButtonWidth), null);
            clearAllButton.Clicked += HandleClearAllClicked;

            // Table is still null at this point, so the reload step inside is skipped. Only the
            // title, the bar visibility and the page-view tracking take effect.
            PresentDefaultMenuOptions ();

            List<ElementSummary> list = new List<ElementSummary> (AppGeneral.ElementSummaries.Values);
            Table = new GridTable (list, textColour, regularFont, this);
            // The table is placed below MainMenuContainer. This also holds in selection mode,
            // because both bars are aligned to the same title top. The top gap is 0 on iOS and 10
            // on Android and Windows Phone. The height is a constant taken once from the app
            // height minus the top indent, the title font size and one indent.
            MainScreen.Children.Add (Table, Constraint.Constant (0), RelativeConstraint.layout_below(MainMenuContainer, Device.OnPlatform (0, 10, 10)),
                RelativeConstraint.layout_match_parent_width (), Constraint.Constant (AppGeneral.Instance.Height - AppGeneral.TopIndent - Title.FontSize - HorizontalIndent));

            // Adds this screen's back handler to the app-wide list, so the back action closes the
            // hosting slide-in menu.
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
        }

        /// <summary>
        /// Enables or disables the Clear all button; the button stays visible either way.
        /// </summary>
        public void ShowClear (bool shown)
        {
            clearAllButton.IsEnabled = shown;
        }

        /// <summary>
        /// Enables or disables the Select all button; the button stays visible either way.
        /// </summary>
        public void ShowAll (bool shown)
        {
            selectAllButton.IsEnabled = shown;
        }

        /// <summary>
        /// Returns to the default bar. When the table exists, row selection is turned off before
        /// the reload, so the redrawn rows are not selectable.
        /// </summary>
        private void PresentDefaultMenuOptions ()
        {
            Title.FormattedTextHtml = i18n.Translate ("grid.tableOfElements");
            ElementsMenuContainer.IsVisible = false;
            MainMenuContainer.IsVisible = true;
            if (Table != null) {
                Table.RowSelectionEnabled = false;
                Table.OnRequestReload ();
            }
            AnalyticsHelper.Instance.TrackItem ("Table of Elements", AnalyticsHelper.AnalyticsType.ViewPage);
        }

        /// <summary>
        /// Switches to the selection bar. The current filters are applied first, then selection is
        /// enabled, any existing selection is cleared, and the Clear/All state is checked. The
        /// reload comes last, so the table draws all of these changes together.
        /// </summary>
        private void HandleElementsButtonClicked (object sender, EventArgs e)
        {
            AnalyticsHelper.Instance.TrackItem ("Table", "Elements", AnalyticsHelper.AnalyticsType.Event);

            Title.FormattedTextHtml = i18n.Translate ("grid.selectRows");
            MainMenuContainer.IsVisible = false;
            ElementsMenuContainer.IsVisible = true;

            Table.ApplySettings (FilterSettings, false);
            Table.RowSelectionEnabled = true;
            Table.ClearIfSet ();
            Table.CheckClearAndAll ();
            Table.OnRequestReload ();
        }

        /// <summary>
        /// Turns selection off and limits the data to the selected rows before reloading.
        /// PresentDefaultMenuOptions then swaps the bars back and reloads the table again.
        /// </summary>
        private void HandleDoneClicked (object sender, EventArgs e)
        {
            AnalyticsHelper.Instance.TrackItem ("Table", "elements done tapped", AnalyticsHelper.AnalyticsType.Event);

            Table.RowSelectionEnabled = false;
            Table.Data.ShowSelectedOnly ();
            Table.OnRequestReload ();
            PresentDefaultMenuOptions ();
        }

        /// <summary>
        /// Clearing is handled by the table itself; this handler only records the analytics event
        /// first.
        /// </summary>
        private void HandleClearAllClicked (object sender, EventArgs e)
        {
            AnalyticsHelper.Instance.TrackItem ("Clear all", AnalyticsHelper.AnalyticsType.Event);

            Table.OnClearAll ();
        }

        /// <summary>
        /// Selecting is handled by the table itself; the analytics event is recorded after the
        /// table has updated.
        /// </summary>
        private void HandleSelectAllClicked (object sender, EventArgs e)
        {
            Table.OnSelectAll ();
            AnalyticsHelper.Instance.TrackItem ("Table", "elements all tapped", AnalyticsHelper.AnalyticsType.Event);
        }

        /// <summary>
        /// The filters menu is created only on the first tap and reused after that. It is full
        /// width (1.0) on phones and half width (0.5) on other devices. It is built around the same
        /// FilterSettings that the table reads.
        /// </summary>
        private void HandleFiltersButtonClicked (object sender, EventArgs e)
        {

            AnalyticsHelper.Instance.TrackItem ("Table", "Filters", AnalyticsHelper.AnalyticsType.Event);

            if (FiltersMenu == null) {
                TableFilterView TableFilters = new TableFilterView (TextColour, HeadingFont, 
                    RegularFont, FilterSettings);
                FiltersMenu = new SlideInMenu (TableFilters, AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? 1.0 : 0.5);
                filtersButton.A11yEnabled = false;
                doneButton.A11yEnabled = false; 
                clearAllButton.A11yEnabled = false;
                elementsButton.A11yEnabled = false;
                selectAllButton.A11yEnabled = false;
                Table.A11yEnabled = false;
                Table.OnUpdateA11y ();
                // The Closed handler is attached once, with the menu that is then reused.
                FiltersMenu.Closed += () => {
                    Overlays.IsVisible = false;
                    filtersButton.A11yEnabled = true;
                    doneButton.A11yEnabled = true; 
                    clearAllButton.A11yEnabled = true;
                    elementsButton.A11yEnabled = true;
                    selectAllButton.A11yEnabled = true;
                    Table.A11yEnabled = true;
                    Table.OnUpdateA11y();
                    // Applies the settings edited in the menu to the table, this time passing
                    // true, unlike the false used when entering selection mode.
                    Table.ApplySettings (FilterSettings, true);
                    GC.Collect();
                };
            }

            // The overlay layer hosts the sliding menu. It must be visible before Open is called,
            // and the Closed handler hides it again.
            Overlays.IsVisible = true;
            FiltersMenu.Open (Overlays, SlideInMenu.AnimationDirection.Right, 0, true, AppGeneral.Instance.AnimationsOn, AppGeneral.Instance.AlphaOn);
        }

        /// <summary>
        /// Closes the SlideInMenu that hosts this view. The null check covers a view with no
        /// parent, but a parent of any other type makes the cast fail. On tablets, accessibility is
        /// turned back on for the main frame, and the main page is recorded as viewed again.
        /// </summary>
        private void onBackPressed ()
        {
            SlideInMenu slider = (SlideInMenu)Parent;
            if (slider != null) {
                slider.Close ();
                GC.Collect();

                if (MainPageTablet.Instance () != null) {
                    MainPageTablet.Instance().MainFrameA11yEnabled (true);
                }

                AnalyticsHelper.Instance.TrackItem (AnalyticsHelper.Instance.MainPageName (), AnalyticsHelper.AnalyticsType.ViewPage);
            }
        }

    }
}
