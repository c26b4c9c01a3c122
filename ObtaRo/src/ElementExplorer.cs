/*
 * Shows one element's detail content full screen and lets the user step to its periodic-table
 * neighbours above, below, left and right, using four direction tiles, two-finger swipes and a
 * small navigator map. The constructor builds three stacked layers once: MainScreen holds the
 * toolbar, the bordered content and the tiles; Overlays holds help, video and podcast popups;
 * Spinner dims everything while a load runs. The public SetElement subscribes to the shared detail
 * view's events and starts a load. The private SetElement works out the neighbours, recolours the
 * tiles and the border, shows the spinner and asks the view to lay out; the view's ViewComplete
 * event hides the spinner and re-enables navigation. CloseExplorer gives up the events and closes
 * the hosting FadeInMenu. Phones hide the tiles until asked for them, while tablet tiles fade out
 * on their own.
 */
using System;
using System.Collections.Generic;
using GC_XamarinLib;
using ObtaRo.DetailView;
using Xamarin.Forms;
using static ObtaRo.AnalyticsHelper;
using static ObtaRo.AppGeneral;

namespace ObtaRo
{
    public class ElementExplorer : RelativeLayout
    {
        /// <summary>
        /// Static, so every explorer's ContentBorder starts in this colour; SetElement then
        /// replaces it with the element colour, or with near-black on Android.
        /// </summary>
        public static Color BorderColour = Color.Red;

        private Color TextColour;
        private Font HeadingFont;
        private Font RegularFont;
        /// <summary>
        /// 1.4 times the heading size; on phones it sets the size of the square toolbar buttons.
        /// </summary>
        private Font LargeHeading;

        private SelectorButton Cross;
        private SelectorButton Navigate;
        private SelectorButton Back;
        /// <summary>
        /// Added last, so it draws above MainScreen and Overlays and blocks taps on them while a
        /// load is running.
        /// </summary>
        private RelativeLayout Spinner;
        private RelativeLayout Overlays;
        private RelativeLayout MainScreen;
        private SimpleElementWidget UpWidget;
        private SimpleElementWidget DownWidget;
        private SimpleElementWidget LeftWidget;
        private SimpleElementWidget RightWidget;

        /// <summary>
        /// One DetailViewInner is kept for the whole process and reused by each new explorer.
        /// </summary>
        private static DetailViewInner staticContent = null;

        private DetailViewInner Content;
        private RelativeLayout ContentBorder;
        private MiniNavigator Navigator;
        private Button navUnderlay;

        /// <summary>
        /// Index into AppGeneral.ElementSummaries for the element now shown; the constructor also
        /// uses its starting value to seed the navigator.
        /// </summary>
        private int CurrentAtomicNumber;
        /// <summary>
        /// The neighbours of the current element, cached by SetElement. Null means there is no
        /// neighbour that way, so that tile stays hidden and ShowDirectionButtons skips it.
        /// </summary>
        private int? AtomicNumberAbove;
        private int? AtomicNumberBelow;
        private int? AtomicNumberToLeft;
        private int? AtomicNumberToRight;

        /// <summary>
        /// True from SetInProgress until ClearInProgress. The private SetElement returns at once
        /// while it is set, so fast taps or swipes cannot start a second load before ViewComplete
        /// arrives.
        /// </summary>
        bool inProgress;
        /// <summary>
        /// Set when an element loads and cleared on close, so a second hardware back press after
        /// closing does nothing.
        /// </summary>
        bool isOpen;
        /// <summary>
        /// ShowAudio sets this before opening the podcast list; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool SupressBack { get; set; }

        /// <summary>
        /// Builds the whole layout, but no element content is loaded until the public SetElement is
        /// called. The spinner stays visible until then.
        /// </summary>
        public ElementExplorer(ElementSummary startElement, Color textColour, Font headingFont, Font regularFont)
        {
            CurrentAtomicNumber = startElement.atomic_number;
            BackgroundColor = PracticallyBlack;
            TextColour = textColour;
            HeadingFont = headingFont;
            RegularFont = regularFont;
            LargeHeading = headingFont.WithSize(headingFont.FontSize * 1.4);

            // On a usable height of 1400, margin is 10. It serves as both the gap between
            // buttons and the screen margin.
            double margin = AppGeneral.Instance.UsableHeight / 140;
            // On iOS phones the toolbar row sits at a fixed y of 20 instead of
            // AppGeneral.TopIndent; every top-row button and topMenuHeight use the same choice.
            bool offsetTop = ((AppGeneral.Instance.Device == DeviceType.Phone) && (Device.OS == TargetPlatform.iOS));

            // Edge length of each direction tile, and on tablets the band kept free for the tiles
            // around the content. A usable width of 1000 gives 50 on a tablet and 100 on a phone.
            double buttonSplit;
            if (AppGeneral.Instance.Device == DeviceType.Tablet)
            {
                buttonSplit = AppGeneral.Instance.UsableWidth / 20.0;
            }
            else
            {
                buttonSplit = AppGeneral.Instance.UsableWidth / 10.0;
            }

            // The order of children sets the stacking: MainScreen at the bottom, Overlays above
            // it, Spinner on top.
            MainScreen = new RelativeLayout();
            Children.Add(MainScreen, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());

            Overlays = new RelativeLayout();
            Children.Add(Overlays, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
            Overlays.IsVisible = false;

            Spinner = new RelativeLayout();
            Children.Add(Spinner, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
            Spinner.IsVisible = true;
            // 40% black, so the content stays faintly visible behind the spinner.
            Spinner.BackgroundColor = Color.Black.MultiplyAlpha(0.4);

            // Phones size the buttons from the font: a heading of 20 gives LargeHeading 28 and
            // buttons of 36.4. Tablets take 0.75 of buttonSplit: 50 gives 37.5.
            double buttonWidth;
            if (AppGeneral.Instance.Device == DeviceType.Phone)
            {
                buttonWidth = LargeHeading.FontSize * 1.3;
            }
            else
            {
                buttonWidth = buttonSplit * 0.75;
            }
            Cross = new SelectorButton("home", buttonWidth);
            Cross.A11y = i18n.Translate("buttons.home");
            Cross.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            // Right-aligned with the screen margin. Home and Back both just close the explorer.
            MainScreen.Children.Add(Cross, RelativeConstraint.layout_align_parent_right(buttonWidth, margin), Constraint.Constant(offsetTop ? 20 : AppGeneral.TopIndent), Constraint.Constant(buttonWidth), Constraint.Constant(buttonWidth));
            Cross.Clicked += delegate
            {
                CloseExplorer();
            };

            Back = new SelectorButton("arrowBack", buttonWidth);
            Back.A11y = i18n.Translate("buttons.back");
            Back.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            MainScreen.Children.Add(Back, Constraint.Constant(margin), Constraint.Constant(offsetTop ? 20 : AppGeneral.TopIndent), Constraint.Constant(buttonWidth), Constraint.Constant(buttonWidth));
            Back.Clicked += delegate
            {
                CloseExplorer();
            };

            // Only phones get this button, because only phones keep the tiles hidden by default.
            // It reveals them and sets IsEnabled, which is separate from the ClickEnabled flag
            // that loads toggle.
            if (AppGeneral.Instance.Device == DeviceType.Phone)
            {
                Navigate = new SelectorButton("rscnav", buttonWidth);
                Navigate.A11y = i18n.Translate("buttons.nav");
                Navigate.BackgroundColor = AppGeneral.HomeBackgroundGrey;
                MainScreen.Children.Add(Navigate, RelativeConstraint.layout_centerInParentWidth(buttonWidth), Constraint.Constant(offsetTop ? 20 : AppGeneral.TopIndent), Constraint.Constant(buttonWidth), Constraint.Constant(buttonWidth));
                Navigate.Clicked += delegate
                {
                    ShowDirectionButtons();
                    UpWidget.IsEnabled = true;
                    DownWidget.IsEnabled = true;
                    LeftWidget.IsEnabled = true;
                    RightWidget.IsEnabled = true;
                };
            }

            // The size buttons line up to the right of Back, one margin apart: Back, larger,
            // smaller.
            var newLarger = new SelectorButton("FontLarger", buttonWidth);
            newLarger.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            newLarger.A11y = i18n.Translate("buttons.bigger");
            MainScreen.Children.Add(newLarger, RelativeConstraint.layout_toRightOf(Back, margin), Constraint.Constant(offsetTop ? 20 : AppGeneral.TopIndent), Constraint.Constant(buttonWidth), Constraint.Constant(buttonWidth));
            newLarger.Clicked += delegate
            {
                // The chosen size is saved in UserSettings, so later element loads use it too.
                UpdateDetailViewSize(DetailViewInner.GridSize.Large);
            };

            var newSmaller = new SelectorButton("FontSmaller", buttonWidth);
            newSmaller.A11y = i18n.Translate("buttons.smaller");
            newSmaller.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            MainScreen.Children.Add(newSmaller, RelativeConstraint.layout_toRightOf(newLarger, margin), Constraint.Constant(offsetTop ? 20 : AppGeneral.TopIndent), Constraint.Constant(buttonWidth), Constraint.Constant(buttonWidth));
            newSmaller.Clicked += delegate
            {
                UpdateDetailViewSize(DetailViewInner.GridSize.Small);
            };

            // Bottom of the toolbar plus a 2-unit gap. On an iOS phone with 36.4 buttons this is
            // 20 + 36.4 + 2 = 58.4. The phone content, the top phone tile and the navigator all
            // start here.
            double topMenuHeight = (offsetTop ? 20 : AppGeneral.TopIndent) + buttonWidth + 2;
            // Tablet inset on every side: margin, then a tile, then margin. With margin 10 and
            // buttonSplit 50 this is 70, so the tiles sit in the band around the content.
            double contentIndent = margin + buttonSplit + margin;

            ContentBorder = new RelativeLayout();
            ContentBorder.BackgroundColor = BorderColour;
            // On phones the content fills the full width below the toolbar, and the tiles overlay
            // it.
            if (AppGeneral.Instance.Device == DeviceType.Phone)
            {

                MainScreen.Children.Add(ContentBorder, Constraint.Constant(0), Constraint.Constant(topMenuHeight), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height(topMenuHeight));
            }
            else
            {
                MainScreen.Children.Add(ContentBorder, Constraint.Constant(contentIndent), Constraint.Constant(contentIndent), RelativeConstraint.layout_match_parent_width(2 * contentIndent), RelativeConstraint.layout_match_parent_height(2 * contentIndent));
            }

            // The content is inset by this amount on each side, so ContentBorder's background
            // shows as a 1-unit frame in the element colour.
            double borderWidth = 1;

            // One DetailViewInner is shared by every explorer instance. Each explorer attaches its
            // ViewComplete and swipe handlers when it opens (SetElement) and detaches them when it
            // closes, so only the open explorer reacts to the shared view.
            if (staticContent == null)
            {
                staticContent = new DetailViewInner(Overlays, this);
            }
            Content = staticContent;
            Content.SetParent(this);
            ContentBorder.Children.Add(Content, Constraint.Constant(borderWidth), Constraint.Constant(borderWidth), RelativeConstraint.layout_match_parent_width(2 * borderWidth), RelativeConstraint.layout_match_parent_height(2 * borderWidth));

            // Switches two-finger gestures on; ScrollDetected only receives them after the public
            // SetElement subscribes it to TwoFingerSwipe.
            Content.TwoFingerEvents = true;

            UpWidget = new SimpleElementWidget();
            DownWidget = new SimpleElementWidget();
            LeftWidget = new SimpleElementWidget();
            RightWidget = new SimpleElementWidget();

            // On phones a translucent full-screen button is added before the tiles, so it covers
            // the toolbar and content but stays under the tiles. Tapping anywhere outside a tile
            // hides all four tiles and then the underlay itself.
            if ((AppGeneral.Instance.Device == DeviceType.Phone))
            {
                navUnderlay = new Button();
                navUnderlay.BackgroundColor = AppGeneral.HomeBackgroundGrey.MultiplyAlpha(0.8);
                navUnderlay.BorderColor = Color.Transparent;
                navUnderlay.BorderRadius = 0;
                navUnderlay.Clicked += delegate
                {
                    CancelAndHideWidget(UpWidget);
                    CancelAndHideWidget(DownWidget);
                    CancelAndHideWidget(LeftWidget);
                    CancelAndHideWidget(RightWidget);
                    navUnderlay.IsVisible = false;
                };

                MainScreen.Children.Add(navUnderlay, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());

                // Phone tiles sit 10 below the toolbar, 10 above the bottom, and 10 in from the
                // sides, centred on the other axis.
                MainScreen.Children.Add(UpWidget, RelativeConstraint.layout_centerInParentWidth(buttonSplit), Constraint.Constant(topMenuHeight + 10), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(DownWidget, RelativeConstraint.layout_centerInParentWidth(buttonSplit), RelativeConstraint.layout_align_parent_bottom(buttonSplit + 10), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(LeftWidget, Constraint.Constant(10), RelativeConstraint.layout_centerInParentHeight(buttonSplit), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(RightWidget, RelativeConstraint.layout_align_parent_right(buttonSplit, 10), RelativeConstraint.layout_centerInParentHeight(buttonSplit), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
            }
            else
            {
                // Tablet tiles sit in the margin band left free by contentIndent, centred on each
                // side of the content.
                MainScreen.Children.Add(UpWidget, RelativeConstraint.layout_centerInParentWidth(buttonSplit), Constraint.Constant(margin), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(DownWidget, RelativeConstraint.layout_centerInParentWidth(buttonSplit), RelativeConstraint.layout_align_parent_bottom(margin + buttonSplit), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(LeftWidget, Constraint.Constant(margin), RelativeConstraint.layout_centerInParentHeight(buttonSplit), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
                MainScreen.Children.Add(RightWidget, RelativeConstraint.layout_align_parent_right(margin + buttonSplit), RelativeConstraint.layout_centerInParentHeight(buttonSplit), Constraint.Constant(buttonSplit), Constraint.Constant(buttonSplit));
            }

            // Twice as wide as it is tall: a usable height of 1400 gives 350 by 175.
            double navWidth = 2 * (AppGeneral.Instance.UsableHeight / 8.0);
            double navHeight = (AppGeneral.Instance.UsableHeight / 8.0);

            Navigator = new MiniNavigator(navWidth, navHeight, CurrentAtomicNumber);
            Navigator.IsVisible = false;

            if (AppGeneral.Instance.Device == DeviceType.Phone)
            {
                // On phones the map is flush right just below the toolbar; Android pulls it in by
                // 1.
                MainScreen.Children.Add(Navigator, Constraint.RelativeToParent(parent => parent.Width - navWidth - (Device.OS == TargetPlatform.Android ? 1:0)),
                                                    Constraint.RelativeToParent(parent => topMenuHeight),
                                                    Constraint.RelativeToParent(parent => navWidth),
                                                    Constraint.RelativeToParent(parent => navHeight));
            }
            else
            {
                // On tablets the map's right edge lines up with the content's right edge. It sits
                // just below topMenuHeight, with a platform-specific extra drop of 6 or 11.
                MainScreen.Children.Add(Navigator, Constraint.RelativeToParent(parent => parent.Width - contentIndent - navWidth),
                                                    Constraint.RelativeToParent(parent => topMenuHeight + (Device.OS == TargetPlatform.Android ? 6 : 11)),
                                                    Constraint.RelativeToParent(parent => navWidth),
                                                    Constraint.RelativeToParent(parent => navHeight));
            }

            // Swipes reuse these same handlers but pass the explorer itself as sender, which is
            // how the handlers tell a swipe from a tap.
            UpWidget.Clicked += HandleUpClicked;
            DownWidget.Clicked += HandleDownClicked;
            LeftWidget.Clicked += HandleLeftClicked;
            RightWidget.Clicked += HandleRightClicked;

            // Phones start with no tiles or underlay until Navigate is pressed.
            if (AppGeneral.Instance.Device == DeviceType.Phone)
            {
                UpWidget.Hide();
                DownWidget.Hide();
                LeftWidget.Hide();
                RightWidget.Hide();
                navUnderlay.IsVisible = false;
            }

            // The tip shows in every new explorer until the user dismisses it; the flag is only
            // saved in the overlay's Closed handler.
            if (!UserSettings.Instance.TwoFingerTipShown)
            {
                var hp = HelpOverlay.Open(HelpOverlay.PointCentred(), i18n.Translate("tips.twofinger_title"), i18n.Translate("tips.twofinger_body"), Overlays, HeadingFont.FontSize);
                hp.Closed += delegate
                {
                    UserSettings.Instance.TwoFingerTipShown = true;

                };
            }

        }

        /// <summary>
        /// Raised by the shared view when its layout is done, and the only place a normal load
        /// ends. On Android the border takes the element colour only now, having stayed near-black
        /// during the load.
        /// </summary>
        private void StaticContent_ViewComplete()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                ContentBorder.BackgroundColor = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(CurrentAtomicNumber);
            }
            ClearInProgress();
        }

        /// <summary>
        /// Registered in BackActionList by the public SetElement.
        /// </summary>
        void onBackPressed()
        {
            if (isOpen)
            {
                isOpen = false;
                CloseExplorer();
            }
        }

        /// <summary>
        /// Hides the spinner and re-enables buttons first, then detaches this explorer from the
        /// shared view's events. Without that, the next explorer to reuse the view would also call
        /// into this one. The parent must be a FadeInMenu, or the cast throws. Afterwards the
        /// tablet main frame gets accessibility back, a main-page view is logged, and all back
        /// actions are cleared.
        /// </summary>
        private void CloseExplorer()
        {
            ClearInProgress();
            isOpen = false;
            if (Content != null)
            {
                Children.Remove(staticContent);
                Content.ViewComplete -= StaticContent_ViewComplete;
                Content.TwoFingerSwipe -= ScrollDetected;
            }
            CancelAndHideNavigator();

            ((FadeInMenu)Parent).Close(true);
            GC.Collect();

            if (MainPageTablet.Instance() != null)
            {
               MainPageTablet.Instance().MainFrameA11yEnabled(true);
            }

            AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsType.ViewPage);
            AppGeneral.Instance.ClearBackActionList();
        }

        /// <summary>
        /// Opens the video list for the current element in the Overlays layer.
        /// </summary>
        public void ShowVideo()
        {
            VideoList.OpenVideoList(AppGeneral.ElementSummaries[CurrentAtomicNumber], Overlays, TextColour, HeadingFont, RegularFont);
        }

        public void ShowAudio()
        {
            SupressBack = true;

            PodcastList.OpenPodcast(AppGeneral.ElementSummaries[CurrentAtomicNumber], Overlays, TextColour, HeadingFont, RegularFont, this);
        }

        /// <summary>
        /// Cleared while a load runs; ScrollDetected ignores every gesture while it is false.
        /// </summary>
        private bool SwipeEnabled = true;

        /// <summary>
        /// Only the tiles' ClickEnabled flag is switched off, not IsEnabled, so the tiles stay
        /// visible but taps do nothing until EnableButtons runs.
        /// </summary>
        private void DisableButtons()
        {
            AppGeneral.ConsoleOutS("Disable navigator buttons and swipe");
            SwipeEnabled = false;
            UpWidget.ClickEnabled = false;
            DownWidget.ClickEnabled = false;
            LeftWidget.ClickEnabled = false;
            RightWidget.ClickEnabled = false;
        }

        private void EnableButtons()
        {
            AppGeneral.ConsoleOutS("Renable navigator buttons and swipe");
            UpWidget.ClickEnabled = true;
            DownWidget.ClickEnabled = true;
            LeftWidget.ClickEnabled = true;
            RightWidget.ClickEnabled = true;
            SwipeEnabled = true;
        }

        /// <summary>
        /// No neighbour above means nothing happens. On phones a swipe (sender is the explorer)
        /// loads the element with tiles kept hidden. A tapped tile reveals the tiles again after
        /// the move so the user can keep stepping. If a load was already running, SetElement
        /// ignores the request but the tiles are still shown for the old neighbours.
        /// </summary>
        private void HandleUpClicked(object sender, EventArgs e)
        {
            var newElement = PeriodicTableHelper.Instance.getElementAbove(CurrentAtomicNumber);
            if (newElement != null)
            {
                SetElement(newElement.Value, false, AppGeneral.Instance.Device == DeviceType.Phone && sender == this);
                if(AppGeneral.Instance.Device == DeviceType.Phone && sender != this)
                {
                    ShowDirectionButtons();
                }
            }
        }

        /// <summary>
        /// Same pattern as HandleUpClicked, for the element below.
        /// </summary>
        private void HandleDownClicked(object sender, EventArgs e)
        {
            var newElement = PeriodicTableHelper.Instance.getElementBelow(CurrentAtomicNumber);
            if (newElement != null)
            {
                SetElement(newElement.Value, false, AppGeneral.Instance.Device ==  DeviceType.Phone && sender == this);
                if (AppGeneral.Instance.Device == DeviceType.Phone && sender != this)
                {
                    ShowDirectionButtons();
                }
            }
        }

        /// <summary>
        /// Same pattern as HandleUpClicked; the neighbour lookup passes true, the same flag
        /// SetElement uses, so the tile and the move always agree.
        /// </summary>
        private void HandleLeftClicked(object sender, EventArgs e)
        {
            var newElement = PeriodicTableHelper.Instance.getElementToLeft(CurrentAtomicNumber, true);
            if (newElement != null)
            {
                SetElement(newElement.Value, false, AppGeneral.Instance.Device == DeviceType.Phone && sender == this);
                if (AppGeneral.Instance.Device == DeviceType.Phone && sender != this)
                {
                    ShowDirectionButtons();
                }
            }
        }

        /// <summary>
        /// Mirror of HandleLeftClicked for the right-hand neighbour.
        /// </summary>
        private void HandleRightClicked(object sender, EventArgs e)
        {
            var newElement = PeriodicTableHelper.Instance.getElementToRight(CurrentAtomicNumber, true);
            if (newElement != null)
            {
                SetElement(newElement.Value, false, AppGeneral.Instance.Device == DeviceType.Phone && sender == this);
                if (AppGeneral.Instance.Device == DeviceType.Phone && sender != this)
                {
                    ShowDirectionButtons();
                }
            }
        }

        /// <summary>
        /// Every load starts here and ends in ClearInProgress, called from ViewComplete or from
        /// CloseExplorer.
        /// </summary>
        private void SetInProgress()
        {
            Spinner.IsVisible = true;
            inProgress = true;
            DisableButtons();
        }

        private void ClearInProgress()
        {
            inProgress = false;
            EnableButtons();
            Spinner.IsVisible = false;
        }
        /// <summary>
        /// Loads an element. noNavigator keeps the mini map hidden, and on phones it hides all four
        /// tiles. noIcons sets up the tiles without showing them. The spinner and the disabled
        /// buttons stay until the shared view raises ViewComplete.
        /// </summary>
        private void SetElement(int atomicNumber, bool noNavigator, bool noIcons = false)
        {
            if (inProgress)
            {
                AppGeneral.ConsoleOutS("Ignoring SetElement - in progress");
                return;
            }
            isOpen = true;

            AppGeneral.ConsoleOutS("Element set to " + atomicNumber);
            SetInProgress();
            CurrentAtomicNumber = atomicNumber;

            // Cached so ShowDirectionButtons can later show tiles without looking the neighbours
            // up again.
            AtomicNumberAbove = PeriodicTableHelper.Instance.getElementAbove(atomicNumber);
            AtomicNumberBelow = PeriodicTableHelper.Instance.getElementBelow(atomicNumber);
            AtomicNumberToLeft = PeriodicTableHelper.Instance.getElementToLeft(atomicNumber, true);
            AtomicNumberToRight = PeriodicTableHelper.Instance.getElementToRight(atomicNumber, true);

            // Each tile gets its new element. With noIcons set, a tile that has a neighbour keeps
            // whatever visibility it already had; only a missing neighbour forces it hidden.
            if (AtomicNumberAbove != null)
            {                
                UpWidget.SetElement((int)AtomicNumberAbove);
                if (!noIcons)
                {
                    UpWidget.Show();
                }
            }
            else
            {               
                UpWidget.Hide();
            }
            if (AtomicNumberBelow != null)
            {
                DownWidget.SetElement((int)AtomicNumberBelow);
                if (!noIcons)
                {
                    DownWidget.Show();
                }
            }
            else
            {
                DownWidget.Hide();
            }
            if (AtomicNumberToLeft != null)
            {
                LeftWidget.SetElement((int)AtomicNumberToLeft);
                if (!noIcons)
                {
                    LeftWidget.Show();
                }
            }
            else
            {
                LeftWidget.Hide();
            }
            if (AtomicNumberToRight != null)
            {
                RightWidget.SetElement((int)AtomicNumberToRight);
                if (!noIcons)
                {
                    RightWidget.Show();
                }
            }
            else
            {
                RightWidget.Hide();
            }

            // Applied after the per-tile logic, so on phones it wins even when noIcons was false.
            if (noNavigator && AppGeneral.Instance.Device == DeviceType.Phone)
            {
                UpWidget.Hide();
                DownWidget.Hide();
                LeftWidget.Hide();
                RightWidget.Hide();
            }

            // One colour per element for the tile borders, the navigator border and, except on
            // Android, the content frame.
            Color navColour = ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(atomicNumber);
            UpWidget.SetBorderColour(navColour);
            DownWidget.SetBorderColour(navColour);
            LeftWidget.SetBorderColour(navColour);
            RightWidget.SetBorderColour(navColour);
            Navigator.SetBorderColour(navColour);
            if (Device.OS == TargetPlatform.Android)
            {
                ContentBorder.BackgroundColor = AppGeneral.PracticallyBlack;
            }
            else
            {
                ContentBorder.BackgroundColor = navColour;
            }
            Navigator.OnSelectElement(atomicNumber);

            // Goes through ShowNavigator, so the FirstTime guard can still suppress this showing.
            if (!noNavigator)
            {
                ShowNavigator();
            }

            // Uses the saved grid size; completion comes back through ViewComplete, which ends the
            // in-progress state.
            Content.UpdateChildrenLayout(UserSettings.Instance.DetailViewSize, AppGeneral.ElementSummaries[CurrentAtomicNumber]);
            GC.Collect();

            string elName = AppGeneral.ElementSummaries[CurrentAtomicNumber].name;

            AnalyticsHelper.Instance.CurrentElementSelected(elName);
            AnalyticsHelper.Instance.TrackItem("Detail View " + elName, AnalyticsType.ViewPage);

        }

        /// <summary>
        /// Public entry point. On phones the direction tiles start hidden. This explorer takes the
        /// shared view's ViewComplete and swipe events (once each; closing gives them up). The
        /// back-action list is reset so that the hardware back button closes this explorer.
        /// </summary>
        public void SetElement(int atomicNumber)
        {
            Content.ViewComplete -= StaticContent_ViewComplete;
            Content.ViewComplete += StaticContent_ViewComplete;
            Content.TwoFingerSwipe -= ScrollDetected;
            Content.TwoFingerSwipe += ScrollDetected;
            SetElement(atomicNumber, true, AppGeneral.Instance.Device == DeviceType.Phone);
            // This opening load already keeps the mini map hidden (noNavigator), so the first-time
            // guard is used up here; otherwise it would swallow the first step to a neighbour.
            FirstTime = false;
            ElementWidget.ElementWidgetColours.getNormalElementNameBackgroundColour(atomicNumber);
            AppGeneral.Instance.BackActionList.Clear();
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
        }

        /// <summary>
        /// Starts a re-layout at the new size with the spinner shown, and, like a load, ends when
        /// ViewComplete fires. It does not check inProgress first.
        /// </summary>
        void UpdateDetailViewSize(DetailViewInner.GridSize newSize)
        {
            SetInProgress();
            UserSettings.Instance.DetailViewSize = newSize;
            Content.UpdateChildrenLayout(UserSettings.Instance.DetailViewSize, AppGeneral.ElementSummaries[CurrentAtomicNumber]);
        }

        /// <summary>
        /// While true, ShowNavigator only hides the map once and clears the flag.
        /// </summary>
        bool FirstTime = true;

        private void ShowNavigator()
        {
            if (FirstTime)
            {
                FirstTime = false;
                Navigator.IsVisible = false;
                return;
            }
            ShowWidget(Navigator);
        }

        private void NavigatorFadeOut()
        {
            WidgetFadeOut(Navigator);
        }

        public void CancelAndHideNavigator()
        {
            CancelAndHideWidget(Navigator);
        }

        /// <summary>
        /// Any running fade is stopped first; otherwise its frames would overwrite the reset
        /// opacity. The navigator and tablet tiles then start a new fade, while phone tiles stay
        /// until the underlay is tapped.
        /// </summary>
        private void ShowWidget(View widget)
        {
            AnimationExtensions.AbortAnimation(widget, "fade");

            widget.Opacity = 1;
            widget.IsVisible = true;

            if (widget is MiniNavigator || AppGeneral.Instance.Device == DeviceType.Tablet)
            {
                WidgetFadeOut(widget);
            }
        }

        /// <summary>
        /// Runs for 4000 ms at 16 ms frames, with x rising linearly from 0 to 1. Opacity stays 1
        /// for the first two thirds (about 2667 ms) and then falls linearly: at x = 0.8 it is 1 −
        /// 0.133 × 3 = 0.6. With StopAlpha it stays 1 throughout, yet the widget is still hidden at
        /// the end. A cancelled fade leaves the widget as it is.
        /// </summary>
        private void WidgetFadeOut(View widget)
        {
            if (widget is MiniNavigator || AppGeneral.Instance.Device == DeviceType.Tablet)
            {
                AnimationExtensions.Animate(widget, "fade", new Animation(
                x =>
                {
                    if (!AppGeneral.Instance.StopAlpha)
                    {
                        if (x < 2.0 / 3.0)
                        {
                            widget.Opacity = 1;
                        }
                        else
                        {
                            widget.Opacity = 1 - (x - (2.0 / 3.0)) * 3.0;
                        }
                    }
                    else
                    {
                        widget.Opacity = 1;
                    }
                }, 0, 1, Easing.Linear),
                        16, 4000, null, (x, cancelled) => { if (!cancelled) { CancelAndHideWidget(widget); } });
            }
            else
            { 
                CancelAndHideWidget(widget);
            }
        }

        /// <summary>
        /// Opacity goes to 0 along with visibility, and ShowWidget sets it back to 1 before showing
        /// again.
        /// </summary>
        public void CancelAndHideWidget(View widget)
        {
            if (widget is MiniNavigator || AppGeneral.Instance.Device == DeviceType.Tablet)
            {
                AnimationExtensions.AbortAnimation(widget, "fade");
            }
            widget.Opacity = 0;
            widget.IsVisible = false;
        }

        /// <summary>
        /// Uses the neighbours cached by the last SetElement. The underlay appears only when at
        /// least one tile will show. navUnderlay exists only on phones, and each call in this class
        /// sits behind a phone check.
        /// </summary>
        public void ShowDirectionButtons()
        {
            if(AtomicNumberAbove != null || AtomicNumberBelow != null || AtomicNumberToLeft != null || AtomicNumberToRight != null)
                navUnderlay.IsVisible = true;
            if (AtomicNumberAbove != null)
            {
                ShowWidget(UpWidget);
            }
            if (AtomicNumberBelow != null)
            {
                ShowWidget(DownWidget);
            }
            if (AtomicNumberToLeft != null)
            {
                ShowWidget(LeftWidget);
            }
            if (AtomicNumberToRight != null)
            {
                ShowWidget(RightWidget);
            }
        }

        /// <summary>
        /// Directions are mapped like dragging the table: swiping up brings in the element below,
        /// swiping right the one to the left. Afterwards the mini map is shown again, restarting
        /// its fade even when no move happened (no neighbour, or a load already running).
        /// </summary>
        void ScrollDetected(ScrollViewPlus.TwoFinger direction) {
            
            if (SwipeEnabled)
            {
                if (AppGeneral.Instance.Device == DeviceType.Phone)
                {
                    switch (direction)
                    {
                        case ScrollViewPlus.TwoFinger.Up:
                            HandleDownClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Down:
                            HandleUpClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Right:
                            HandleLeftClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Left:
                            HandleRightClicked(this, new EventArgs());
                            break;
                    }
                    ShowNavigator();
                }
                else
                {
                    switch (direction)
                    {
                        case ScrollViewPlus.TwoFinger.Up:
                            HandleDownClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Down:
                            HandleUpClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Right:
                            HandleLeftClicked(this, new EventArgs());
                            break;
                        case ScrollViewPlus.TwoFinger.Left:
                            HandleRightClicked(this, new EventArgs());
                            break;
                    }
                    ShowNavigator();
                }
            }
        }
    }
}
