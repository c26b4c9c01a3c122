/*
 * Builds the tablet home screen and keeps its parts in step: a periodic table, a temperature
 * slider, filter widgets, an element preview with seven alternative information panels, and a
 * sidebar of slide-in menus. The constructor derives every rectangle from the frame width and
 * height, so sizes and positions follow the screen. Control comes in through three routes: table
 * taps call ElementSelected, sidebar buttons go through ToggleMenu and HandleMenuClosed, and
 * Update picks which single preview panel is shown from the filters, mode and trend it is given.
 * Update keeps those last values so that closing the settings menu can refresh the matching panel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;


namespace ObtaRo
{
	/// <summary>
	/// The main page of the app, giving access to all other parts
	/// </summary>
	public partial class MainPageTablet : ContentPage, ISettingsClient
	{
		// Colours and fonts from styles, used for in-line settings
		private Color TextColour = Color.White;
		/// <summary>
		/// Set once in the constructor from the screen height and passed to nearly every child
		/// control and to Classification.MinimumRequiredHeight.
		/// </summary>
		private Font Heading;
		private Font Regular;

		// Standard widths and heights
		private const double VerticalPadding = 8;

		// The periodic table display
		private PeriodicTable Table;

		// The controls for the temperature
		private SliderControl Temperature;

		// Widgets on the main page
		private TempGroupHistory TGH;
		/// <summary>
		/// Set in the constructor and placed in the top-left corner, two group columns wide.
		/// </summary>
		private Trends Tds;

		// The various elements and information for when an element is selected
		private ElementPreview Preview;

		// This leads to a problem in the Update function where we have to remember which one is selected
		// Because Preview is currently a large widget inheriting stacklayout, doesn't appear to work to have it be one of the children in Previews, is a bug
		private HomePageInfoGroup PreviewGroups;
		/// <summary>
		/// The panels below are shown one at a time in place of Preview; Update and ElementSelected
		/// set all of them together so that exactly one of the eight is visible.
		/// </summary>
		private HomePageInfoHistory PreviewHistory;
		private HomePageInfoTemperature PreviewTemp;
		private HomePageInfoBlock PreviewBlock;
		private HomePageInfoPeriods PreviewPeriod;
		private HomePageInfoMetal PreviewMetal;
		private HomePageInfoTrends PreviewTrends;

		// Clear-all button
		private SelectorButton ClearAll;

		// The width of the main frame
		private double MainFrameWidth;
		/// <summary>
		/// Taken whole from AppGeneral's usable height, so the temperature slider sits on the
		/// bottom edge of the frame.
		/// </summary>
		private double MainFrameHeight;

		/// <summary>
		/// Created after the radio-group and clear-all handlers that use them, which is why those
		/// handlers test for null.
		/// </summary>
		private SelectorButton plus;
		private SelectorButton minus;

		// Giving the settings menu access to this object
		static MainPageTablet instance;
		/// <summary>
		/// Returns the most recently constructed page; this is null until the constructor has run.
		/// </summary>
		public static MainPageTablet Instance(){ return instance; }

		private SelectorButton settingsButton;

		private SelectorButton HomeButton;

		/// <summary>
		/// CurrentMenu is the slide-in menu now shown. NextMenu is the one to open once CurrentMenu
		/// reports Closed; HandleMenuClosed moves it into CurrentMenu.
		/// </summary>
		private SlideInMenu CurrentMenu = null;
		SelectorButton CurrentMenuButton = null;
		private SlideInMenu NextMenu = null;
		SelectorButton NextMenuButton = null;

		// The current/last set of filters and selected trend
		private Filters currentFilters;
		/// <summary>
		/// Last values passed to Update, read by HandleMenuClosed to refresh the right panel after
		/// settings change. Before the first Update they hold their defaults.
		/// </summary>
		private Mode currentMode;
		private Trend currentTrend;

		/// <summary>
		/// The order of steps matters: Heading and Regular must exist before any height calculation
		/// that calls Classification.MinimumRequiredHeight, and TGH must exist before
		/// CalculateTempGroupHistoryHeight is used for the table.
		/// </summary>
		public MainPageTablet()
		{
			// Must be first to instantiate all the controls
			InitializeComponent();
			instance = this;
            // 80 is taken off the usable width, and every column width below is a fraction of what
            // remains.
            MainFrameWidth = AppGeneral.Instance.UsableWidth - 80;
			MainFrameHeight = AppGeneral.Instance.UsableHeight;

            // Will use to instantiate controls
            Heading = Font.OfSize("MuseoSans-700", (int)(AppGeneral.Instance.Height / 42.6));
            Regular = Font.OfSize("MuseoSans-500", (int)(AppGeneral.Instance.Height / 54.85));
           
			// This element and its sub-parts all need settings
			SettingsController.Instance().RegisterClient(this);
			// Created this early because CalculateTempGroupHistoryHeight calls
			// TGH.MinimumRequiredHeight, and the table constructor just below needs that height.
			TGH = new TempGroupHistory(TextColour, Regular);
            Temperature = new SliderControl(TextColour, Heading, Regular, Overlays);

			// The periodic table itself
			var tableRectangle = new Rectangle(0, CalculateTableY(), MainFrameWidth, CalculateTableHeight());
            // The table's Y works out to TopIndent plus the classification row height plus one
            // padding, so it starts just under the top widgets and ends one padding above the
            // slider.
            Table = new PeriodicTable(tableRectangle.Width, tableRectangle.Height, CalculateTempGroupHistoryHeight());
			MainFrame.Children.Add(Table, tableRectangle);

			// All the small widgets we need
			Tds = new Trends(TextColour, Heading, Regular);

			// Trends sits top-left, two group columns wide and as tall as the classification row,
			// so both top widgets share one height.
			MainFrame.Children.Add(Tds, new Rectangle(0, AppGeneral.TopIndent, Calculate2GroupWidth(), Classification.MinimumRequiredHeight(Heading, Regular)));
			// Placed in the lower 2/9 band of the table area, one padding below the top 7/9, at
			// the left. Its height is two thirds of the height allowed for it.
			MainFrame.Children.Add(TGH, new Rectangle(0, CalculateTableY() + CalculateTableHeight1() + VerticalPadding, Calculate2GroupWidth(), CalculateTempGroupHistoryHeight() * 2 / 3));

			// A non-null selection switches the slider to that button's action and shows the step
			// buttons. A null selection means nothing is picked, so they are hidden.
			TGH.RadioGroup.RadioSelectionChanged += (RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection) =>
			{
				// 'Add' is selected
				if (newSelection != null)
				{
					// The button's Action is cast straight to TempGroupHistory.Action, so buttons
					// in this group must carry values of that enum.
					Temperature.SetType((TempGroupHistory.Action)newSelection.Action);
					plus.IsVisible = true;
					minus.IsVisible = true;
				}
                else
                {
                    // This means that both TV and Hist were previously selected - 'Add' was hidden 
                    // but selector button was still visible when Hist was pressed.
                    plus.IsVisible = false;
                    minus.IsVisible = false;
                }
			};

            // Hidden at start; later visibility depends on whatever receives ClearAll through
            // SettingsController.Initialise.
            ClearAll = new SelectorButton("Clear all", TextColour, Regular);
			ClearAll.IsVisible = false;
			ClearAll.BackgroundColor = AppGeneral.ButtonSelected;

            // Same Y as TGH but aligned to the right edge, with the same two-column width, so the
            // two mirror each other under the table.
            var clearAllRect = new Rectangle(MainFrameWidth - Calculate2GroupWidth(), CalculateTableY() + CalculateTableHeight1() + VerticalPadding, Calculate2GroupWidth(), ClearAll.RequiredHeight());

			MainFrame.Children.Add(ClearAll, clearAllRect);

			// This handler only hides the step buttons, records analytics and empties the
			// back-action list; it calls no clearing on SettingsController itself, unlike
			// HandleHomeClicked and onBackPressed.
			ClearAll.Clicked += (sender, e) => 
			{				
                if (plus != null)
                {
                    plus.IsVisible = false;
                }
                if (minus != null)
                {
                    minus.IsVisible = false;
                }
                AnalyticsHelper.Instance.TrackItem("Tablet Clear all", AnalyticsHelper.AnalyticsType.Event);
				AnalyticsHelper.Instance.MainPageName("Main");
				AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);

                // Emptied last, after the page name has been reset to "Main".
                AppGeneral.Instance.BackActionList.Clear();
            };

            // On iOS the classification block is placed at a fixed Y of 20 instead of TopIndent.
            var classificationY = Device.OS == TargetPlatform.iOS ? 20 : AppGeneral.TopIndent;


			var classification = new Classification(TextColour, Heading, Regular);
            // The right-hand block is six group columns wide, less half a horizontal padding,
            // while the two-column widgets subtract a full padding.
            MainFrame.Children.Add(classification, new Rectangle(MainFrameWidth - Calculate6GroupWidth(), classificationY, Calculate6GroupWidth(), Classification.MinimumRequiredHeight(Heading, Regular)));

			// Instantiate the big element info preview
			Preview = new ElementPreview(FullScreenOverlays, Overlays, TextColour, Heading, Regular);
			// The main preview and all seven panels get the same rectangle via AddPreviewWidget,
			// so they overlap and only visibility tells them apart.
			AddPreviewWidget(Preview);

			// Each panel gets TopContainer and the tablet device type, and starts hidden so that
			// only Preview shows at launch.
			PreviewGroups = new HomePageInfoGroup(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewGroups.IsVisible = false;
			AddPreviewWidget(PreviewGroups);

			PreviewHistory = new HomePageInfoHistory(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewHistory.IsVisible = false;
			AddPreviewWidget(PreviewHistory);

			PreviewTemp = new HomePageInfoTemperature(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewTemp.IsVisible = false;
			AddPreviewWidget(PreviewTemp);

			PreviewBlock = new HomePageInfoBlock(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewBlock.IsVisible = false;
			AddPreviewWidget(PreviewBlock);

			PreviewPeriod = new HomePageInfoPeriods(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewPeriod.IsVisible = false;
			AddPreviewWidget(PreviewPeriod);
            
			PreviewMetal = new HomePageInfoMetal(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewMetal.IsVisible = false;
			AddPreviewWidget(PreviewMetal);

			PreviewTrends = new HomePageInfoTrends(TopContainer, TextColour, Heading, Regular, AppGeneral.DeviceType.Tablet);
			PreviewTrends.IsVisible = false;
			AddPreviewWidget(PreviewTrends);

            // Builds four sidebar buttons in a fixed order: home, search, grid, settings. top
            // holds the previous button so each new one can be placed below it.
            SelectorButton top = null; 
            for (int i = 0; i < 4; i++)
            {
                SelectorButton button = null;
                if (i == 0)
                {
                    button = new SelectorButton("home.png", 40);
                    button.Clicked += HandleHomeClicked;
                    HomeButton = button;
                    button.A11y = GC_XamarinLib.i18n.Translate("buttons.home");

                }
                else if (i == 1)
                {
                    button = new SelectorButton("search.png", 40);
                    button.Clicked += HandleSearchClicked;
                    button.A11y = GC_XamarinLib.i18n.Translate("buttons.search");
                }
                else if (i == 2)
                {
                    button = new SelectorButton("grid.png", 40);
                    button.Clicked += HandleGridClicked;
                    button.A11y = GC_XamarinLib.i18n.Translate("buttons.grid");
                }
                else if (i == 3)
                {
                    button = new SelectorButton("settings.png", 40);
                    button.A11y = GC_XamarinLib.i18n.Translate("buttons.settings");
                    button.Clicked += HandleSettingsClicked;
                    settingsButton = button;
                }
                // A transparent inactive background lets HandleMenuClosed clear a button's
                // highlight by setting it back to Transparent.
                button.SetOverrideInactiveBackgroundColour(Color.Transparent);
                if (top == null)
                {
                    // The first button is pinned at TopIndent and 40 wide.
                    MenuSidebar.Children.Add(button, Constraint.Constant(0), Constraint.Constant(AppGeneral.TopIndent), Constraint.Constant(40));
                }
                else
                {
                    // Each later button is constrained through layout_below to the previous one
                    // with 10 as the gap value.
                    MenuSidebar.Children.Add(button, Constraint.Constant(0), GC_XamarinLib.RelativeConstraint.layout_below(top, 10), Constraint.Constant(40));
                }
                top = button;
            }
            // With no current or next menu, this only hides Overlays, sets accessibility from
            // SetupComplete, logs a page view and collects garbage.
            HandleMenuClosed(); // Just for the stuff that happens here

            // Just covers sides when slider is open
            FullScreenOverlays.IsVisible = false;
            SyncWarningOverlay.IsVisible = false;

            // Slider control
            MainFrame.Children.Add(Temperature, new Rectangle(70, CalculateTemperatureContainerY(), MainFrameWidth - 140, CalculateTemperatureContainerHeight()));

			// Plus/minus controls
			plus = new SelectorButton("+", TextColour, Regular);
			plus.BackgroundColor = AppGeneral.ButtonBackgroundGrey;
			plus.IsVisible = false;
            // Plus spans from 3/4 to 1/4 of the two-column width in from the right edge, so it is
            // centred in that column; minus mirrors it on the left. Both sit 4 above the bottom.
            var plusRect = new Rectangle(MainFrameWidth - Calculate2GroupWidth() * 3 / 4,  MainFrameHeight - plus.RequiredHeight() - 4, Calculate2GroupWidth() / 2, plus.RequiredHeight());
            MainFrame.Children.Add(plus, plusRect);
            plus.Clicked += (sender, e) =>
			{
				// The continuation runs on the captured UI context about 50 ms after the click,
				// then steps the slider value by one through SettingsController.
				var uiContext = TaskScheduler.FromCurrentSynchronizationContext();
                Task.Delay(50).ContinueWith(task =>
		        {                  
                    SettingsController.Instance().SetSliderValue(SettingsController.Instance().SliderValue + 1);
		        }, uiContext);
			};

			minus = new SelectorButton("−", TextColour, Regular);
			minus.BackgroundColor = AppGeneral.ButtonBackgroundGrey;
			minus.IsVisible = false;

            // With a two-column width of 100, minus spans x = 25 to 75, and plus spans from the
            // frame width minus 75 to the frame width minus 25.
            var minusRect = new Rectangle(Calculate2GroupWidth() / 4, MainFrameHeight - minus.RequiredHeight() - 4, Calculate2GroupWidth() / 2, minus.RequiredHeight());
            MainFrame.Children.Add(minus, minusRect);
			minus.Clicked += (sender, e) => 
			{
				var uiContext = TaskScheduler.FromCurrentSynchronizationContext();
                Task.Delay(50).ContinueWith(task =>
		        {
                    SettingsController.Instance().SetSliderValue(SettingsController.Instance().SliderValue - 1);
		        }, uiContext);
			};

			// Connecting the table and the preview using events
			Table.ElementTouched += (PeriodicTable table, ElementWidget element) => 
			{
				// A single tap only swaps the preview to the touched element and hides any
				// information panel.
				ElementSelected(element.GetElement());
			};

			Table.ElementDoubleTapped += (PeriodicTable table, ElementWidget element) => 
			{
				ElementSelected(element.GetElement());
                // A double tap does the same, then opens the detailed view at once.
                Preview.OpenDetailView();
			};

			Temperature.SliderHidden += () => 
			{ 
				// Remove add and minus when slider closes
				plus.IsVisible = false;
				minus.IsVisible = false;
			};

            // The page's radio groups, the clear-all button and the slider are handed to
            // SettingsController here, after all of them exist and before the first element is
            // selected.
            SettingsController.Instance().Initialise(Tds.RadioGroup, classification.RadioGroup, classification.PeriodGroup, classification.BlocksGroup, ClearAll, 
                TGH.RadioGroup, Temperature, classification.GroupGroup);

            // By default show Hydrogen in big summary view
            ElementSelected(AppGeneral.ElementSummaries[1]);

            ShowWelcome();
         
            // Receives the warning overlay, which was hidden above, and the heading size.
            SyncManager.Initialise(SyncWarningOverlay, Heading.FontSize);           

            // Forces a collection after the many allocations of page setup.
            System.GC.Collect();
		}
        /// <summary>
        /// Does nothing once SetupComplete is true. It is also called after the settings menu
        /// closes, so the welcome reopens whenever SetupComplete is false at that point.
        /// </summary>
        private void ShowWelcome()
        {
            // if not seen welcome go through that first
            if (!UserSettings.Instance.SetupComplete)
            {
                // The welcome takes 0.4 as its SlideInMenu size value, and background clicks
                // cannot close it, so the user has to finish it.
                var overlay = new SlideInMenu(new WelcomeMenu(TextColour, Heading, Regular), 0.4);
                MainFrame.A11yEnabled = false;
                overlay.PermitBackgroundClickClose = false;
                FullScreenOverlays.IsVisible = true;
                // Opened without animation. Main-frame accessibility stays off until both the
                // welcome and, if shown, the settings tip have closed.
                overlay.Open(FullScreenOverlays, SlideInMenu.AnimationDirection.Right, animated: false, hideBackground: true);
                overlay.Closed += () =>
                {
                    UserSettings.Instance.SetupComplete = true;
                    FullScreenOverlays.IsVisible = false;
                    // Show intro to Settings Button
                    if (!UserSettings.Instance.SettingsTipShown)
                    {
                        // The tip is anchored at the settings sidebar button; SettingsTipShown is
                        // set only once the tip is closed.
                        var point = HelpOverlay.PointFromTopLeft(settingsButton);
                        HelpOverlay.Open(point, GC_XamarinLib.i18n.Translate("tips.setting_title"), GC_XamarinLib.i18n.Translate("tips.setting_body"), FullScreenOverlays, Heading.FontSize, "settings.png").Closed += () =>
                        {
                            UserSettings.Instance.SettingsTipShown = true;
                            MainFrame.A11yEnabled = true;
						};
					}
                    else
                    {
                        MainFrame.A11yEnabled = true;
                    }
                };
            }
        }

		/// <summary>
		/// Every preview widget starts after the two left columns plus an inset of three paddings.
		/// Its width is ten columns less one and a half insets, and it runs from the top of the
		/// frame.
		/// </summary>
		private void AddPreviewWidget(View widget)
		{
            MainFrame.Children.Add(widget, new Rectangle(Calculate2GroupWidth() + CalculatePreviewHorizontalInset(), 0, Calculate10GroupWidth() - CalculatePreviewHorizontalInset() * (3f / 2f), CalculatePreviewHeight()));
		}

        /// <summary>
        /// Compares only the content type, so a newly built menu of the same kind as the open one
        /// counts as already open.
        /// </summary>
        bool IsMenuAlreadyOpen(Type menuType)
        {
            return CurrentMenu != null && CurrentMenu.Content.GetType().Equals(menuType); 
        }

        /// <summary>
        /// There are three cases. Pressing the open menu's button closes it with nothing queued,
        /// which works as a toggle. Pressing another button while a menu is open queues the new one
        /// and closes the current one, and its Closed event opens the queued menu. With no menu
        /// open, the new one is queued and HandleMenuClosed is called directly to open it.
        /// </summary>
        void ToggleMenu(SlideInMenu nextMenu, SelectorButton nextMenuButton)
        {
            if (IsMenuAlreadyOpen(nextMenu.Content.GetType()))
            {
                NextMenu = null; NextMenuButton = null;
                CurrentMenu.Close();
            }
            else if (CurrentMenu != null)
            {
                // The swap happens in HandleMenuClosed once CurrentMenu raises Closed, not here.
                NextMenu = nextMenu; NextMenuButton = nextMenuButton; 
                CurrentMenu.Close();
            }
            else if (CurrentMenu == null)
            {
                // Accessibility is turned off before the menu opens, because HandleMenuClosed only
                // resets it when no menu is queued.
                NextMenu = nextMenu; NextMenuButton = nextMenuButton;
                MainFrame.A11yEnabled = false;
                HandleMenuClosed();
            }
        }

        /// <summary>
        /// Clears all settings, hides the step buttons and closes any open menu. Its Closed handler
        /// then runs HandleMenuClosed with nothing queued, which returns the page to the main view.
        /// </summary>
        void HandleHomeClicked(object sender, EventArgs e)
        { 			      
            SettingsController.Instance().OnClearAll();
            if (plus != null)
            {
                plus.IsVisible = false;
            }
            if (minus != null)
            {
                minus.IsVisible = false;
            }
            if (CurrentMenu != null)
            {
                CurrentMenu.Close();               
            }
            AnalyticsHelper.Instance.MainPageName("Main");
            AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
            AppGeneral.Instance.ClearBackActionList();
        }

        /// <summary>
        /// A new SearchMenu and overlay are built on every click, even when the click only closes
        /// the open search menu.
        /// </summary>
        void HandleSearchClicked(object sender, System.EventArgs e)
        {
            var menu = new SearchMenu(TextColour, Heading, Regular);
            var overlay = new SlideInMenu(menu, 0.4);
           
            // Focus is requested only after the slide-in has finished opening.
            overlay.Opened += () =>
            {
                ((SearchMenu)(overlay.Content)).ObtainFocus();
            };

            ToggleMenu(overlay, (SelectorButton)sender);

            // Subscribed after ToggleMenu. If this click closed an open search menu, the new
            // instance is never shown and this handler never fires.
            menu.ElementSelected += HandleSearchElementSelected;
        }

        /// <summary>
        /// Needs CurrentMenu to be the open search menu, because it closes it without a null check;
        /// that Closed event runs HandleMenuClosed, and then the element is shown in detail.
        /// </summary>
        void HandleSearchElementSelected(ElementSummary element)
        {
            CurrentMenu.Close();
            ElementSelected(element);
            Preview.OpenDetailView();
        }

        /// <summary>
        /// The settings menu gets FullScreenOverlays and a 0.4 size value, as search does.
        /// </summary>
        void HandleSettingsClicked(object sender, System.EventArgs e)
        {           
            var menu = new SettingsMenu(FullScreenOverlays, TextColour, Heading, Regular);
            var overlay = new SlideInMenu(menu, 0.4);
            ToggleMenu(overlay, (SelectorButton)sender);
        }

        void HandleGridClicked(object sender, EventArgs e)
        {
            var menu = new GridHome(TextColour, Heading, Regular);

            // The grid menu uses a size value of 1, unlike the 0.4 used for search and settings.
            var overlay = new SlideInMenu(menu, 1);
            ToggleMenu(overlay, (SelectorButton)sender);
        }

        /// <summary>
        /// Runs both as every menu's Closed handler and as a direct call to open a queued menu. It
        /// first refreshes the preview if the closing menu was SettingsMenu. It then clears the
        /// current menu and its button highlight, and either opens NextMenu or restores the main
        /// screen.
        /// </summary>
        void HandleMenuClosed()
        {
            // Update the settings text
            if (CurrentMenu != null && CurrentMenu.Content != null && CurrentMenu.Content is SettingsMenu)
            {
                // currentTrend is null until Update has run, so it is tested first; a trend with a
                // Field takes priority over the mode.
                if (currentTrend != null && currentTrend.Field != null)
                {
                    Preview.Refresh();
                }
                else if (currentMode == Mode.Temperature)
                {
                    // For temperature mode the panel and the slider are updated too, because the
                    // settings may have changed the temperature.
                    PreviewTemp.SetTemp(SettingsController.Instance().Temperature);
                    Temperature.Update();
                    Preview.Refresh();
                }
                else
                {
                    Preview.Refresh();
                }

                ShowWelcome();
            }

            // Overlays is hidden here and shown again below only when a queued menu opens.
            CurrentMenu = null; Overlays.IsVisible = false;
            if (CurrentMenuButton != null)
            {
                CurrentMenuButton.BackgroundColor = Color.Transparent;
                CurrentMenuButton = null;
            }
            // Opening a queued menu also clears the home button's highlight and subscribes this
            // method to its Closed event, so the next close comes back here.
            if (NextMenu != null)
            {
                HomeButton.BackgroundColor = Color.Transparent;
                CurrentMenu = NextMenu;
                CurrentMenuButton = NextMenuButton;
                NextMenu = null;
                NextMenuButton = null;
                // Each SlideInMenu is new, so the handler is added once per menu instance.
                CurrentMenu.Closed += HandleMenuClosed;

                Overlays.IsVisible = true;
                CurrentMenu.Open(Overlays, SlideInMenu.AnimationDirection.Right, hideBackground: true, animated: AppGeneral.Instance.AnimationsOn);                
            }
            else
            {
                // Back on the main screen, unless ShowWelcome above has opened the welcome again
                MainFrame.A11yEnabled = UserSettings.Instance.SetupComplete;
                AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
            }

            // Explicitly call the GC to free memory from the closed menu
            GC.Collect();
        }

        /// <summary>
        /// Lets other parts of the app turn main-frame accessibility on or off, as ShowWelcome and
        /// ToggleMenu do internally.
        /// </summary>
        public void MainFrameA11yEnabled(bool enabled)
        {
            MainFrame.A11yEnabled = enabled;
        }

		/// <summary>
		/// The user has selected a new element (without opening it) so the big widget must update itself
		/// </summary>
		/// <param name="summary">Summary.</param>
		private void ElementSelected(ElementSummary summary)
		{   
			// Shows the general preview and hides every information panel. currentFilters,
			// currentMode and currentTrend are left unchanged.
			Preview.IsVisible = true;
			PreviewGroups.IsVisible = false;
			PreviewHistory.IsVisible = false;
			PreviewTemp.IsVisible = false;
			PreviewBlock.IsVisible = false;
			PreviewPeriod.IsVisible = false;
            PreviewMetal.IsVisible = false;
			PreviewTrends.IsVisible = false;
			Preview.SetElement(summary);
		}

		/// <summary>
		/// Takes the given fraction of the parent height, falling back on the minimum allowable height if that is larger
		/// </summary>
		/// <param name="parentHeight">Parent height.</param>
		/// <param name="requiredFraction">Required fraction.</param>
		/// <param name="minAllowableHeight">Minimum allowable height.</param>
		private double DetermineHeight(double parentHeight, double requiredFraction, double minAllowableHeight)
		{
            // For example, with a parent height of 768 and a fraction of 1/6, the result is 128; a
            // minimum of 150 would win and be returned instead.
            double calculatedHeight = parentHeight * requiredFraction;
          
			return Math.Max(minAllowableHeight, calculatedHeight);
		}

        /// <summary>
        /// Three times the table's horizontal padding for the current frame width; AddPreviewWidget
        /// uses it on the left and takes 1.5 times it off the width.
        /// </summary>
        private double CalculatePreviewHorizontalInset()
		{
            return PeriodicTable.HorizontalPadding(MainFrameWidth) * 3f;
		}

		/// <summary>
		/// Puts the slider container flush with the bottom of the frame.
		/// </summary>
		private double CalculateTemperatureContainerY()
		{
			return MainFrameHeight - CalculateTemperatureContainerHeight();
		}

		/// <summary>
		/// Twelve is added to the slider's own height.
		/// </summary>
		private double CalculateTemperatureContainerHeight()
		{
			return SliderControl.SliderHeight + 12;
		}


		/// <summary>
		/// One sixth of the frame height, unless TGH needs more; the table constructor and TGH's
		/// placement both depend on this value.
		/// </summary>
		private double CalculateTempGroupHistoryHeight()
		{
			return DetermineHeight(MainFrameHeight, 1.0 / 6.0, TGH.MinimumRequiredHeight());
		}

        private double CalculateClassificationX()
        {
            return MainFrameWidth - Calculate6GroupWidth();
        }

        /// <summary>
        /// Two of GroupMax equal columns minus one padding. For example, with a frame width of 900,
        /// GroupMax of 18 and padding of 5, this gives 100 - 5 = 95.
        /// </summary>
        private double Calculate2GroupWidth()
        {
            return (MainFrameWidth * 2 / PeriodicTableHelper.GroupMax) - PeriodicTable.HorizontalPadding(MainFrameWidth);
        }

        private double Calculate6GroupWidth()
        {
            // Only half a padding is subtracted here, unlike the two- and five-column widths.
            return (MainFrameWidth * 6 / PeriodicTableHelper.GroupMax) - PeriodicTable.HorizontalPadding(MainFrameWidth) /2 ;
        }

        private double Calculate5GroupWidth()
        {
            return (MainFrameWidth * 5 / PeriodicTableHelper.GroupMax) - PeriodicTable.HorizontalPadding(MainFrameWidth);
        }

        private double Calculate10GroupWidth()
        {
            // No padding is subtracted; AddPreviewWidget takes its own inset off this width
            // instead.
            return MainFrameWidth * 10 / PeriodicTableHelper.GroupMax;
        }

		/// <summary>
		/// The table area is split 7:9 and 2:9. The upper 7/9 ends where TGH and ClearAll begin, so
		/// with 450 available this part is 350 and the band below is 100.
		/// </summary>
		private double CalculateTableHeight1()
		{
			return CalculateTableAvailableHeight() * 7 / 9;
		}

		private double CalculateTableHeight2()
		{
			return CalculateTableAvailableHeight() * 2 / 9;
		}

		/// <summary>
		/// The height left after the slider, two paddings, the classification row and the top
		/// indent; CalculateTableHeight returns all of it.
		/// </summary>
		private double CalculateTableAvailableHeight()
		{
			return MainFrameHeight - CalculateTemperatureContainerHeight() - VerticalPadding * 2 - Classification.MinimumRequiredHeight(Heading, Regular) - AppGeneral.TopIndent;
		}

		private double CalculateTableHeight()
		{
			return CalculateTableHeight1() + CalculateTableHeight2();
		}

		/// <summary>
		/// Works back from the slider: tempY - available - 8 simplifies to TopIndent +
		/// classification height + 8, which is just below the top widgets.
		/// </summary>
		private double CalculateTableY()
		{
			return CalculateTemperatureContainerY() - CalculateTableHeight() - VerticalPadding;
		}

		/// <summary>
		/// Takes the table's bottom edge minus the TGH height, then keeps the classification height
		/// plus 3/7 of what is left. For example, 700 - 128 = 572, and with a classification height
		/// of 80 that gives 80 + 492 * 3 / 7 ≈ 290.9.
		/// </summary>
		private double CalculatePreviewHeight()
		{
			double availableHeight = CalculateTableY() + CalculateTableHeight() - CalculateTempGroupHistoryHeight();
			double minClassificationHeight = Classification.MinimumRequiredHeight(Heading, Regular);
			double heightLeft = availableHeight - minClassificationHeight;
			return minClassificationHeight + heightLeft * 3 / 7;
		}

        /// <summary>
        /// The first matching case picks one panel, in this order: a trend Field, a Group filter,
        /// History mode, Temperature mode, Block, Period, Classification, and otherwise the general
        /// preview. trend and filters are dereferenced at once, so neither may be null.
        /// </summary>
        public void Update(Filters filters, Mode mode, Trend trend)
        {
            // Set all visibilities as false and then change at end
            bool previewVisible = false;
            bool previewGroupsVisible = false;
            bool previewHistoryVisible = false;
            bool previewTemperatureVisible = false;
            bool previewBlockVisible = false;
            bool previewPeriodVisible = false;
            bool previewMetalVisible = false;
            bool previewTrendsVisible = false;

            // When a trend is active it wins over every filter; the filter mode is then only
            // logged to analytics.
            if (trend.Field != null)
			{
                previewTrendsVisible = true;
                PreviewTrends.SetTrend(trend.Setting);
                // GA
                if (AnalyticsHelper.Instance.MainPageName() != trend.Field)
                {
                    AnalyticsHelper.Instance.MainPageName( trend.Field);
                    AnalyticsHelper.Instance.TrackItem(trend.Field, AnalyticsHelper.AnalyticsType.ViewPage);
                }

                // Filters.Mode.None logs nothing.
                switch (filters.CurrentMode)
                {
                    case Filters.Mode.None:
                        break;
                    case Filters.Mode.Period:
                        AnalyticsHelper.Instance.TrackItem("Period "+filters.Setting, AnalyticsHelper.AnalyticsType.Event);
                        break;
                    case Filters.Mode.Block:
                        AnalyticsHelper.Instance.TrackItem("Block "+ filters.Setting, AnalyticsHelper.AnalyticsType.Event);
                        break;
                    case Filters.Mode.Classification:
                        AnalyticsHelper.Instance.TrackItem("Classification "+ filters.Setting, AnalyticsHelper.AnalyticsType.Event);
                        break;
                    case Filters.Mode.Group:
                        AnalyticsHelper.Instance.TrackItem("Group "+ filters.Setting, AnalyticsHelper.AnalyticsType.Event);
                        break;
                }
            }
            // Look at the filters and see what is selected
            else if (filters.CurrentMode == Filters.Mode.Group)
            {
                // Group filter settings share one numeric range with Classification.Period. Values
                // at or past Lanthanides select the period panel, and lower values are group
                // numbers.
                int group = (int)filters.Setting;

                if (group >= (int)Classification.Period.Lanthanides)
                {
                    previewPeriodVisible = true;
                    PreviewPeriod.SetPeriod((Classification.Period)filters.Setting);
                }
                else
                {
                    previewGroupsVisible = true;
                    PreviewGroups.SetGroup(group);
                }
                // GA
                AnalyticsHelper.Instance.TrackItem("Group "+ group.ToString(), AnalyticsHelper.AnalyticsType.Event);
            }
            else if (mode == Mode.History)
			{
                // The year comes from SettingsController, not from filters, and is cast to int.
                previewHistoryVisible = true;
				PreviewHistory.SetYear((int)SettingsController.Instance().Year);
                // GA
                if (AnalyticsHelper.Instance.MainPageName() != "History") 
                {
                    AnalyticsHelper.Instance.MainPageName("History");
                    AnalyticsHelper.Instance.TrackItem("History", AnalyticsHelper.AnalyticsType.ViewPage);
                }
            }
            else if (mode == Mode.Temperature)
			{
                previewTemperatureVisible = true;
				PreviewTemp.SetTemp(SettingsController.Instance().Temperature);
                // GA
                if (AnalyticsHelper.Instance.MainPageName() != "Temperature") 
                {
                    AnalyticsHelper.Instance.MainPageName("Temperature");
                    AnalyticsHelper.Instance.TrackItem("Temperature", AnalyticsHelper.AnalyticsType.ViewPage);
                }
            }
            else if (filters.CurrentMode == Filters.Mode.Block)
            {
                // Setting is cast to the enum that matches the filter mode, so a Setting outside
                // that enum is shown as it stands.
                previewBlockVisible = true;
                PreviewBlock.SetBlock((Blocks.Block)filters.Setting);
                // GA
                AnalyticsHelper.Instance.TrackItem("Block "+ ((Blocks.Block)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
            }
            else if (filters.CurrentMode == Filters.Mode.Period)
            {
                previewPeriodVisible = true;
                PreviewPeriod.SetPeriod((Classification.Period)filters.Setting);
                // GA
                AnalyticsHelper.Instance.TrackItem("Period "+ ((Classification.Period)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
            }
            else if (filters.CurrentMode == Filters.Mode.Classification)
            {
                previewMetalVisible = true;
                PreviewMetal.SetMetal((Classification.Metal)filters.Setting);
                // GA
                AnalyticsHelper.Instance.TrackItem("Classification "+ ((Classification.Metal)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
            }
            else
            {
                // No trend, filter or special mode applies, so only the general element preview
                // shows.
                previewVisible = true;
            }

            // None are true then show standard
            Preview.IsVisible = previewVisible;
            // All panels are assigned together from the flags, so only one of the eight is ever
            // visible after Update.
            PreviewGroups.IsVisible = previewGroupsVisible;
            PreviewHistory.IsVisible = previewHistoryVisible;
            PreviewTemp.IsVisible = previewTemperatureVisible;
            PreviewBlock.IsVisible = previewBlockVisible;
            PreviewPeriod.IsVisible = previewPeriodVisible;
            PreviewMetal.IsVisible = previewMetalVisible;
            PreviewTrends.IsVisible = previewTrendsVisible;

            // Kept for HandleMenuClosed, which refreshes the matching panel after the settings
            // menu closes.
            currentFilters = filters; currentTrend = trend; currentMode = mode;
        }

		/// <summary>
		/// Makes the overlays visible so a menu can open over the page
		/// </summary>
		private void ReadyForMenuOpen()
		{		
			// Shows only the overlay container; it opens no menu itself.
			Overlays.IsVisible = true;
		}


        /// <summary>
        /// Does the same as the ClearAll handler but also calls SettingsController's OnClearAll
        /// before logging analytics.
        /// </summary>
        private void onBackPressed()
        {
            if (plus != null)
            {
                plus.IsVisible = false;
            }
            if (minus != null)
            {
                minus.IsVisible = false;
            }
          
            // Settings are cleared before the page name is reset to "Main" and the view is logged.
            SettingsController.Instance().OnClearAll();
            AnalyticsHelper.Instance.TrackItem("Tablet Clear all", AnalyticsHelper.AnalyticsType.Event);
            AnalyticsHelper.Instance.MainPageName("Main");
            AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);

            AppGeneral.Instance.BackActionList.Clear();
        }

	}
}
