/*
 * Builds the phone main screen in code: a periodic table, a temperature slider, a row of icon
 * buttons at the top right, and eight preview panels that all share one rectangle, of which only
 * one is shown at a time. The constructor lays everything out as fractions of the usable screen
 * size, wires the touch and radio events, and hands the filter radio groups, ClearAll and the
 * slider to SettingsController. Update takes filter, mode and trend state, picks which preview
 * panel shows, and logs analytics. Every menu is a SlideInMenu opened on Overlays.
 * ReadyForMenuOpen hides the main frame from accessibility and shows the overlay, and
 * HandleMenuClosed undoes that.
 */
using System;
using Xamarin.Forms;

namespace ObtaRo
{
	public partial class MainPagePhone : ContentPage, ISettingsClient
	{
		const double verticalPadding = 8.0;
		/// <summary>
		/// Side length of each square icon button in the top row, and the gap between the first
		/// button and the right edge.
		/// </summary>
		const double topIndent = 30.0;

		PeriodicTable		Table;
		SliderControl		Temperature;
		Font				Heading;
		Font				Regular;
		/// <summary>
		/// Element preview panel, shown by ElementSelected and by Update when no other panel
		/// applies.
		/// </summary>
		ElementPreview		Preview;

		/// <summary>
		/// These seven panels sit in the same rectangle as Preview. ElementSelected and Update
		/// leave exactly one of the eight visible.
		/// </summary>
		HomePageInfoGroup				PreviewGroups;
		HomePageInfoHistory				PreviewHistory;
		HomePageInfoTemperature			PreviewTemp;
		HomePageInfoBlock				PreviewBlock;
		HomePageInfoPeriods				PreviewPeriod;
		HomePageInfoMetal				PreviewMetal;
		HomePageInfoTrends				PreviewTrends;

		/// <summary>
		/// Hidden at start and handed to SettingsController.Initialise. Clicking it runs
		/// onBackPressed.
		/// </summary>
		SelectorButton		ClearAll;

		Color				TextColour = Color.White;

		/// <summary>
		/// Set once in the constructor. Every Calculate* helper derives from these two, so they
		/// must be assigned before any layout call.
		/// </summary>
		readonly double 	MainFrameWidth;
		readonly double 	MainFrameHeight;
	    /// <summary>
	    /// True only for a phone-class device on iOS. It moves the top buttons 18 down and 20
	    /// further left.
	    /// </summary>
	    readonly bool 		iPhone;

	    /// <summary>
	    /// Step the slider value by one. They show when a TGH radio option is selected, and hide on
	    /// deselection, when the slider hides, on ClearAll and on Home.
	    /// </summary>
	    SelectorButton		plus;
	    SelectorButton		minus;
	    Button				settingsButton;

	    FilterView 			FiltersMenuContent;

	    SlideInMenu			FiltersMenu;
	    /// <summary>
	    /// The open menu that HandleMenuClosed inspects. Only the search and settings handlers set
	    /// it, and every close resets it to null.
	    /// </summary>
	    SlideInMenu 		CurrentMenu;

	    /// <summary>
	    /// The last values given to Update. HandleMenuClosed reads currentTrend and currentMode to
	    /// choose how to refresh after the settings menu closes.
	    /// </summary>
	    Filters				currentFilters;
	    Mode				currentMode;
	    Trend				currentTrend;

	    public MainPagePhone ()
		{
			iPhone = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) && Device.OS == TargetPlatform.iOS;
			// Vertical offset for the top icon row on iPhone, 18 units, otherwise 0.
			int fix = iPhone ? 18 : 0;

			// Must run before MainFrame, Overlays, FullScreenOverlays or SyncWarningOverlay are
			// used, because those are the XAML-named elements it sets.
			InitializeComponent ();

			// The frame is 8 narrower and 1 shorter than the usable area.
			MainFrameWidth 		= AppGeneral.Instance.UsableWidth - 8.0;
			MainFrameHeight 	= AppGeneral.Instance.UsableHeight - 1;
			// The heading is 13 on iOS and Windows Phone. On Android it scales with screen height
			// divided by 22 and truncated, so a height of 640 gives 29.
			Heading 			= Font.OfSize("MuseoSans-700", Device.OnPlatform<double>(13.0, (int)(AppGeneral.Instance.Height / 22.0), 13.0));
			// Regular is 10/13 of the heading size, so 13 gives 10 and 29 gives about 22.3.
			Regular 			= Font.OfSize("MuseoSans-500", Heading.FontSize * 10.0 / 13.0);

			// Built early because SettingsController.Initialise and the TGH event wiring below
			// both need its radio groups.
			FiltersMenuContent 	= new FilterView(TextColour, Heading, Regular);

			// CurrentMenu is still null here, so this only enables accessibility, hides Overlays
			// and collects garbage, which sets the starting state.
			HandleMenuClosed();

			FullScreenOverlays.IsVisible = false;

			SettingsController.Instance ().RegisterClient (this);

			// The two f-block rows take a band 18% of the frame high at the table's bottom. The same
			// value later sets the band height used to centre ClearAll.
			double period89Height = MainFrameHeight * 0.18;

			// The table height is the frame minus the 10% top bar, minus the slider container plus
			// 4.
			Table = new PeriodicTable(MainFrameWidth, CalculateTableHeight(), period89Height);

			Temperature = new SliderControl (TextColour, Heading, Regular, AppGeneral.DeviceType.Phone, Overlays);

			// Placed 2 below the top bar at full frame width.
			MainFrame.Children.Add(Table, new Rectangle(0, CalculateTopBarHeight() + 2, MainFrameWidth, CalculateTableHeight()));

			Preview = new ElementPreview (FullScreenOverlays, Overlays, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			// Each panel added through AddPreviewWidget gets the identical rectangle, so the
			// panels overlap and visibility decides which one is seen.
			AddPreviewWidget (Preview);

			PreviewGroups = new HomePageInfoGroup (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewGroups.IsVisible = false;
			AddPreviewWidget (PreviewGroups);

			PreviewHistory = new HomePageInfoHistory (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewHistory.IsVisible = false;
			AddPreviewWidget (PreviewHistory);

			PreviewTemp = new HomePageInfoTemperature (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewTemp.IsVisible = false;
			AddPreviewWidget (PreviewTemp);

			PreviewBlock = new HomePageInfoBlock (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewBlock.IsVisible = false;
			AddPreviewWidget (PreviewBlock);

			PreviewPeriod = new HomePageInfoPeriods (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewPeriod.IsVisible = false;
			AddPreviewWidget (PreviewPeriod);

			PreviewMetal = new HomePageInfoMetal (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewMetal.IsVisible = false;
			AddPreviewWidget (PreviewMetal);

			PreviewTrends = new HomePageInfoTrends (MainFrame, TextColour, Heading, Regular, AppGeneral.DeviceType.Phone);
			PreviewTrends.IsVisible = false;
			AddPreviewWidget (PreviewTrends);

			// X position of the rightmost button. For example, a width of 312 on iPhone gives 312
			// - 30 - 25 = 257.
			double left = MainFrameWidth - topIndent - (iPhone ? 25 : 5);


			// The buttons are placed right to left, so settings is rightmost, followed by grid,
			// search and home.
			foreach (string fileName in new string[]{ "settings", "grid", "search", "home" })
			{
				var button = new SelectorButton (fileName + ".png", topIndent);
				button.SetOverrideInactiveBackgroundColour (Color.Transparent);

				if(fileName.Equals("settings")) {
					button.Clicked += HandleSettingsClicked;
					settingsButton = button;
					button.A11y = GC_XamarinLib.i18n.Translate("buttons.settings");
				} else if(fileName.Equals("search")) {
					button.Clicked += HandleSearchClicked;
					button.A11y = GC_XamarinLib.i18n.Translate("buttons.search");
				} else if(fileName.Equals("grid")) {
					button.A11y = GC_XamarinLib.i18n.Translate("buttons.grid");
					button.Clicked += HandleGridClicked;
				} else if(fileName.Equals("home")) {
					button.A11y = GC_XamarinLib.i18n.Translate("buttons.home");
					// Home does what onBackPressed does, except that it logs no "Phone Clear all"
					// event and clears the back list through ClearBackActionList.
					button.Clicked += delegate
					{
						plus.IsVisible = false;
						minus.IsVisible = false;
						SettingsController.Instance().OnClearAll();
						AnalyticsHelper.Instance.MainPageName("Main");
						AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
						AppGeneral.Instance.ClearBackActionList();
					};


				}
				// Each button is a topIndent square at y = 1 + fix, and the next one moves left by
				// topIndent + 5.
				MainFrame.Children.Add(button, new Rectangle(left, 1 + fix, topIndent, topIndent));

				// Subtract button size and padding
				left -= topIndent + 5;
			}

			ClearAll = new SelectorButton ("Clear all", TextColour, Regular);
			ClearAll.IsVisible = false;
			ClearAll.BackgroundColor = AppGeneral.ButtonSelected;

			// ClearAll sits right-aligned, one group wide. It is centred vertically in a band of
			// height `period89Height` that ends just above the temperature container.
			var clearAllBounds = new Rectangle (MainFrameWidth - Calculate2GroupWidth(),
				MainFrameHeight - CalculateTemperatureContainerHeight() - period89Height + (period89Height - ClearAll.RequiredHeight()) /2,
				Calculate2GroupWidth(),
				ClearAll.RequiredHeight());

			// Worked example: with a band of 90 and a button height of 30, y = H - container - 90
			// + 30, so the button is centred 30 inside the band.
			MainFrame.Children.Add (ClearAll, clearAllBounds);
			// The slider is inset 25 on each side and fills the bottom container.
			MainFrame.Children.Add (Temperature, new Rectangle (25, MainFrameHeight - CalculateTemperatureContainerHeight(), MainFrameWidth - 50, CalculateTemperatureContainerHeight()));

			ClearAll.Clicked += delegate {
				onBackPressed();
			};

			// With group width g, plus has its left edge at width - 0.75g and is g/2 wide, so its
			// right edge is at width - 0.25g. This mirrors minus, which starts at 0.25g. Both sit
			// 4 above the bottom.
			plus = new SelectorButton ("+", TextColour, Regular);
			plus.BackgroundColor = AppGeneral.ButtonBackgroundGrey;
			plus.IsVisible = false;
			var plusFrame = new Rectangle(
				MainFrameWidth - Calculate2GroupWidth() * 0.75,
				MainFrameHeight - plus.RequiredHeight() - 4,
				Calculate2GroupWidth()	 / 2.0,
				plus.RequiredHeight()
				);

			MainFrame.Children.Add (plus, plusFrame);
			plus. Clicked += delegate
			{
				// Adds or subtracts one from the current value. No limit is applied at this point.
				SettingsController.Instance().SetSliderValue(SettingsController.Instance().SliderValue + 1);
			};

			minus = new SelectorButton ("−", TextColour, Regular);
			minus.BackgroundColor = AppGeneral.ButtonBackgroundGrey;
			minus.IsVisible = false;
			var minusFrame = new Rectangle( 
				Calculate2GroupWidth ()  * 0.25,
				MainFrameHeight - minus.RequiredHeight() - 4,
				Calculate2GroupWidth()	 / 2.0,
				minus.RequiredHeight()
			);
			MainFrame.Children.Add (minus, minusFrame);
			minus. Clicked += delegate
			{
				SettingsController.Instance().SetSliderValue(SettingsController.Instance().SliderValue - 1);
			};

			// A single tap selects the element, and a double tap also opens the detail view.
			Table.ElementTouched += delegate(PeriodicTable table, ElementWidget element) {
				ElementSelected(element.GetElement());
			};

			Table.ElementDoubleTapped += delegate(PeriodicTable table, ElementWidget element) {
				ElementSelected(element.GetElement());
				Preview.OpenDetailView();
			};

			// Stays hidden until SyncManager, which receives it below, decides to show it.
			SyncWarningOverlay.IsVisible = false;

			var filterButton = new SelectorButton ("Filters", TextColour, Regular);

			// Sits top-left, two groups wide and 10% of the frame high, 5 from the top.
			MainFrame.Children.Add(filterButton, new Rectangle(0, 5, Calculate2GroupWidth(), MainFrameHeight * 0.1));
			filterButton.Clicked += HandleFiltersClicked;

			// A non-null selection sets the slider type from that button's Action, cast to
			// TempGroupHistory.Action?, and shows the step buttons. A null selection means nothing
			// is chosen, so they are hidden.
			FiltersMenuContent.TGH.RadioGroup.RadioSelectionChanged += delegate(RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection) {
				if(newSelection!=null){
					Temperature.SetType((TempGroupHistory.Action?)newSelection.Action); 
					plus.IsVisible=true;minus.IsVisible=true;
				}
				else{
					plus.IsVisible=false;minus.IsVisible=false;
				}
			};
			Temperature.SliderHidden+= delegate{plus.IsVisible=false; minus.IsVisible=false;}; 

			// Gives SettingsController the filter radio groups, ClearAll and the slider it
			// coordinates.
			SettingsController.Instance ().Initialise (
				FiltersMenuContent.Trends.RadioGroup,
				FiltersMenuContent.Classification.RadioGroup,
				FiltersMenuContent.Periods.RadioGroup,
				FiltersMenuContent.Blocks.RadioGroup,
				ClearAll,
				FiltersMenuContent.TGH.RadioGroup,
				Temperature,
				FiltersMenuContent.Groups.RadioGroup
			);

			// Starts with the element at index 1 of ElementSummaries in the preview.
			ElementSelected (AppGeneral.ElementSummaries[1]);

			// Show the welcome screen for the first time
			ShowWelcome ();

			SyncManager.Initialise(SyncWarningOverlay, Heading.FontSize);

			// Forces a collection after the many views built above.
			GC.Collect ();
		}

		/// <summary>
		/// Does nothing once SetupComplete is true. It is also called after the settings menu
		/// closes, so if SetupComplete is false again at that point, the welcome flow runs again.
		/// </summary>
		void ShowWelcome ()
		{
			if (!UserSettings.Instance.SetupComplete) {
				// The welcome menu takes 0.8 of the space, as the other menus do, and is opened
				// over FullScreenOverlays rather than Overlays.
				var welcomeMenu = new SlideInMenu (new WelcomeMenu (TextColour, Heading, Regular), 0.8, null);

				// Need to disable A11y to allow touches through to the menu below
				MainFrame.A11yEnabled = false;

				// We don't want to clear this dialogue from a background click
				welcomeMenu.PermitBackgroundClickClose = false;

				// Show overlay
				FullScreenOverlays.IsVisible = true;

				// Opened without animation and not kept alive, so a new WelcomeMenu is built each
				// time this runs.
				welcomeMenu.Open (FullScreenOverlays, SlideInMenu.AnimationDirection.Right, padding: 0, whenClosedLeaveAlive: false, animated: false, hideBackground: true);

				// When it's closed, switch off overlay and begin the tips
				welcomeMenu.Closed += delegate { 
					// Set before the tip chain starts, so closing the welcome once is enough to
					// stop it reappearing on the next launch.
					UserSettings.Instance.SetupComplete = true;

					// Now we can go ahead and show the tooltip - first remove the overlay
					FullScreenOverlays.IsVisible = false;


					// Accessibility is restored in both branches. Otherwise MainFrame would stay
					// disabled after the welcome closes.
					if (!UserSettings.Instance.SettingsTipShown) {

						// Open the settings overlay with a show-once tip
						var helpOverlay = HelpOverlay.Open (
							                  HelpOverlay.PointFromBottomRight (settingsButton), 
							                  GC_XamarinLib.i18n.Translate ("tips.setting_title"), 
							                  GC_XamarinLib.i18n.Translate ("tips.setting_body"),
							                  FullScreenOverlays,
							                  Heading.FontSize,
							                  "settings.png");

						// Enable A11y once the help is closed
						helpOverlay.Closed += () =>
							{
								UserSettings.Instance.SettingsTipShown = true;
								MainFrame.A11yEnabled = true;
							};
					} else
					{
						// Need to renable A11y here also if we don't have a tip
						MainFrame.A11yEnabled = true;
					}
				};
			}
		}

		/// <summary>
		/// The rectangle starts after two groups plus twice the table padding, spans ten groups
		/// minus 1.25 times that inset, sits at the top, and uses CalculatePreviewHeight.
		/// </summary>
		void AddPreviewWidget(View widget) {
			MainFrame.Children.Add(widget,new Rectangle(Calculate2GroupWidth() + CalculatePreviewHorizontalInset(), 0, Calculate10GroupWidth() - CalculatePreviewHorizontalInset() * 1.25, CalculatePreviewHeight()));
		}

		/// <summary>
		/// The filters menu is built once and kept alive on close, so the filter view and its radio
		/// selections survive between openings. CurrentMenu is not set, so closing it triggers no
		/// refresh in HandleMenuClosed.
		/// </summary>
		void HandleFiltersClicked(object sender, EventArgs e)
		{
			if (FiltersMenu == null) {
				FiltersMenu = new SlideInMenu(FiltersMenuContent, 0.8, null);
				FiltersMenu.Closed += HandleMenuClosed;
			}

			ReadyForMenuOpen();

			FiltersMenu.Open(Overlays, SlideInMenu.AnimationDirection.Top, padding: 0, whenClosedLeaveAlive: true, animated: AppGeneral.Instance.AnimationsOn, hideBackground: AppGeneral.Instance.AlphaOn);
			AnalyticsHelper.Instance.TrackItem ("Filters", AnalyticsHelper.AnalyticsType.ViewPage);
		}

		/// <summary>
		/// A new search menu is built for each click. It takes input focus once opened, and its
		/// selection handler is attached after Open.
		/// </summary>
		void HandleSearchClicked(object sender, EventArgs e)
		{
			SearchMenu searchMenu = new SearchMenu (TextColour, Heading, Regular);
			var nextMenu = new SlideInMenu(searchMenu, 0.8, null);
			nextMenu.Opened += delegate {
				((SearchMenu)nextMenu.Content).ObtainFocus();
			};

			nextMenu.Closed += HandleMenuClosed;

			ReadyForMenuOpen();

			nextMenu.Open (Overlays, SlideInMenu.AnimationDirection.Top, padding: 0, whenClosedLeaveAlive: false, animated: AppGeneral.Instance.AnimationsOn, hideBackground: AppGeneral.Instance.AlphaOn);
			CurrentMenu = nextMenu;

			searchMenu.ElementSelected += HandleSearchElementSelected;
		}

		/// <summary>
		/// Relies on CurrentMenu still holding the search menu. The preview is set and its detail
		/// view opened after the menu is closed.
		/// </summary>
		void HandleSearchElementSelected (ElementSummary element)
		{
			CurrentMenu.Close ();
			ElementSelected (element);
			Preview.OpenDetailView();
		}

		/// <summary>
		/// A new settings menu is built each time. Setting CurrentMenu is what lets
		/// HandleMenuClosed recognise it and refresh the previews.
		/// </summary>
		void HandleSettingsClicked(object sender, EventArgs e)
		{
			var menu = new SlideInMenu (new SettingsMenu (FullScreenOverlays, TextColour, Heading, Regular), 0.8, null);
			menu.Closed += HandleMenuClosed;

			ReadyForMenuOpen();

			menu.Open(Overlays, SlideInMenu.AnimationDirection.Top, padding: 0, whenClosedLeaveAlive: false, animated: AppGeneral.Instance.AnimationsOn, hideBackground: AppGeneral.Instance.AlphaOn);
			CurrentMenu = menu;
		}

		/// <summary>
		/// The grid uses the full 1.0 of the space. CurrentMenu is not set, so closing it only
		/// restores the overlay state.
		/// </summary>
		void HandleGridClicked(object sender, EventArgs e)
		{
			var menu = new SlideInMenu (new GridHome (TextColour, Heading, Regular), 1.0, null);
			menu.Closed += HandleMenuClosed;

			ReadyForMenuOpen();

			menu.Open(Overlays, SlideInMenu.AnimationDirection.Top, padding: 0, whenClosedLeaveAlive: false, animated: AppGeneral.Instance.AnimationsOn, hideBackground: AppGeneral.Instance.AlphaOn);
		}

		/// <summary>
		/// Runs for every menu close and once from the constructor.
		/// </summary>
		void HandleMenuClosed()
		{
			MainFrame.A11yEnabled = true;

			// Refreshes only when the closing menu was the settings menu. Temperature mode also
			// pushes the current temperature to PreviewTemp and updates the slider, and every
			// branch refreshes Preview.
			if (CurrentMenu != null && CurrentMenu.Content != null && CurrentMenu.Content is SettingsMenu) {
				if (currentTrend != null && currentTrend.Field != null) {
					Preview.Refresh ();
				}
				else if (currentMode == Mode.Temperature) {
					PreviewTemp.SetTemp (SettingsController.Instance ().Temperature);
					Temperature.Update ();
					Preview.Refresh ();
				}
				else {
					Preview.Refresh ();
				}

				ShowWelcome ();
			

			}

			// Cleared unconditionally, so the next close sees no menu unless a handler sets one
			// again.
			CurrentMenu = null;
			Overlays.IsVisible = false;
			GC.Collect ();
		}

		void ReadyForMenuOpen()
		{
			MainFrame.A11yEnabled = false;
			Overlays.IsVisible = true;
		}

		/// <summary>
		/// Resets to the element preview regardless of the active filter, hiding all seven info
		/// panels.
		/// </summary>
		void ElementSelected(ElementSummary summary)
		{
			Preview.IsVisible = true;
			PreviewGroups.IsVisible = false;
			PreviewHistory.IsVisible = false;
			PreviewTemp.IsVisible = false;
			PreviewBlock.IsVisible = false;
			PreviewPeriod.IsVisible = false;
			PreviewMetal.IsVisible = false;
			PreviewTrends.IsVisible = false;


			Preview.SetElement (summary);
		}

		double CalculatePreviewHorizontalInset() {
			// Twice the table's horizontal padding for this frame width.
			return PeriodicTable.HorizontalPadding(MainFrameWidth) * 2;
		}
		double CalculateTopBarHeight() {
			return MainFrameHeight * 0.1;
		}
		double Calculate2GroupWidth() {
			// The width of two columns out of GroupMax, minus one padding.
			return MainFrameWidth * (2.0 / PeriodicTableHelper.GroupMax) - PeriodicTable.HorizontalPadding(MainFrameWidth);
		}

		double Calculate10GroupWidth() {
			return MainFrameWidth *  (10.0 / PeriodicTableHelper.GroupMax);
		}

		double CalculatePreviewHeight() {
			// 39% of the frame height above the slider container.
			return (MainFrameHeight - CalculateTemperatureContainerHeight()) * 0.39;
		}

		double CalculateTemperatureContainerHeight() {
			// The slider height plus a margin of 4.
			return SliderControl.SliderHeight + 4;
		}

		double CalculateTableHeight() {
			// Keeps 4 more than the slider container, leaving a gap between the table and the
			// slider.
			return MainFrameHeight - CalculateTopBarHeight() - (CalculateTemperatureContainerHeight() + 4);
		}
		/// <summary>
		/// Chooses one preview panel from the given state, updates it, and logs page views only
		/// when the page name changes. Filter selections are logged as events on each call.
		/// </summary>
		public void Update(Filters filters, Mode mode, Trend trend)
		{
			bool showElement = false;
			bool showGroup = false;
			bool showHistory = false;
			bool showTemp = false;
			bool showBlock = false;
			bool showPeriod = false;
			bool showMetal = false;
			bool showTrend = false;

			// A trend takes precedence: the trend panel shows, and the active filter is only
			// logged, never displayed.
			if (trend.Field != null) {
				showTrend = true;
				PreviewTrends.SetTrend (trend.Setting);

				if (AnalyticsHelper.Instance.MainPageName () != trend.Field) {
					AnalyticsHelper.Instance.MainPageName (trend.Field);
					AnalyticsHelper.Instance.TrackItem (trend.Field, AnalyticsHelper.AnalyticsType.ViewPage);
				}

				switch (filters.CurrentMode) {
					case Filters.Mode.Block:
						AnalyticsHelper.Instance.TrackItem ("Block " + filters.Setting.ToString (), AnalyticsHelper.AnalyticsType.Event);                    
						break;
					case Filters.Mode.Classification:
						AnalyticsHelper.Instance.TrackItem ("Classification " + filters.Setting.ToString (), AnalyticsHelper.AnalyticsType.Event);                    
						break;
					case Filters.Mode.Group:
						AnalyticsHelper.Instance.TrackItem ("Group " + filters.Setting.ToString (), AnalyticsHelper.AnalyticsType.Event);                    
						break;
					case Filters.Mode.Period:
						AnalyticsHelper.Instance.TrackItem ("Period " + filters.Setting.ToString (), AnalyticsHelper.AnalyticsType.Event);                    
						break;
					default:
						break;
				}
				
			} else {

				// The group filter is checked before the history and temperature modes, so it wins
				// over them.
				if (filters.CurrentMode == Filters.Mode.Group) {
					int group = (int)filters.Setting;
					// A group setting at or above the Lanthanides period value is shown on the
					// period panel. Lower values are shown as ordinary groups.
					if (group >= (int)Classification.Period.Lanthanides) {
						showPeriod = true;
						PreviewPeriod.SetPeriod ((Classification.Period)filters.Setting);
					}
					else {
						showGroup = true;
						PreviewGroups.SetGroup (group);
					}
				
					AnalyticsHelper.Instance.TrackItem ("Group " + group.ToString(), AnalyticsHelper.AnalyticsType.Event);

				} else if (mode == Mode.History) {
					showHistory = true;
					PreviewHistory.SetYear ((int)SettingsController.Instance ().Year);
					if (AnalyticsHelper.Instance.MainPageName () != "History") {
						AnalyticsHelper.Instance.MainPageName ("History");
						AnalyticsHelper.Instance.TrackItem ("History", AnalyticsHelper.AnalyticsType.ViewPage);
					}
				} else if (mode == Mode.Temperature) {
					showTemp = true;
					PreviewTemp.SetTemp (SettingsController.Instance ().Temperature);
					if (AnalyticsHelper.Instance.MainPageName () != "Temperature") {
						AnalyticsHelper.Instance.MainPageName ("Temperature");
						AnalyticsHelper.Instance.TrackItem ("Temperature", AnalyticsHelper.AnalyticsType.ViewPage);
					}
				} else if (filters.CurrentMode == Filters.Mode.Block) {
					showBlock = true;
					PreviewBlock.SetBlock ((Blocks.Block)filters.Setting);
					AnalyticsHelper.Instance.TrackItem ("Block " + ((Blocks.Block)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
				} else if (filters.CurrentMode == Filters.Mode.Period) {
					showPeriod = true;
					PreviewPeriod.SetPeriod ((Classification.Period)filters.Setting);
					AnalyticsHelper.Instance.TrackItem ("Period " + ((Classification.Period)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
				} else if (filters.CurrentMode == Filters.Mode.Classification) {
					showMetal = true;
					PreviewMetal.SetMetal ((Classification.Metal)filters.Setting);
					AnalyticsHelper.Instance.TrackItem ("Classification " + ((Classification.Metal)filters.Setting).ToString(), AnalyticsHelper.AnalyticsType.Event);
				} else {
					showElement = true;
				}

			}

			// Each path above sets exactly one flag, so exactly one of the eight panels ends up
			// visible.
			Preview.IsVisible = showElement;
			PreviewGroups.IsVisible = showGroup;
			PreviewHistory.IsVisible = showHistory;
			PreviewTemp.IsVisible = showTemp;
			PreviewBlock.IsVisible = showBlock;
			PreviewPeriod.IsVisible = showPeriod;
			PreviewMetal.IsVisible = showMetal;
			PreviewTrends.IsVisible = showTrend;

			// Stored for HandleMenuClosed, which decides how to refresh from these values.
			currentFilters = filters;
			currentTrend = trend;
			currentMode = mode;
		}
		/// <summary>
		/// The ClearAll handler. It resets filters through SettingsController, hides the step
		/// buttons, logs the return to "Main", and empties the back list.
		/// </summary>
		private void onBackPressed()
		{
			// The null checks keep this working even if it runs before the step buttons have been
			// created.
			if (plus != null) {
				plus.IsVisible = false;
			}

			if (minus != null) {
				minus.IsVisible = false;
			}

			SettingsController.Instance().OnClearAll();
			AnalyticsHelper.Instance.TrackItem("Phone Clear all", AnalyticsHelper.AnalyticsType.Event);
			AnalyticsHelper.Instance.MainPageName("Main");
			AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
			AppGeneral.Instance.BackActionList.Clear();
		}
	}
}
