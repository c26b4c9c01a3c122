using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GC_XamarinLib;

#if __IOS__
using Foundation;
using UIKit;
#endif

namespace ObtaRo
{
    //--------------------------------------------------------------------------------------------
	//	SettingsMenu()
	//--------------------------------------------------------------------------------------------
    public class SettingsMenu : RelativeLayout
    {
        //	Properties ----------------------------------------------------------------------------
        public static double HorizontalIndent = 10;
        public static double VerticalSpacing = 20;
        public static double ShortVerticalSpacing = 10;
        private double doneButtonWidth = 100;
        private RadioGroup TemperatureGroup;
        private List<RadioGroup> DisplayGroup = new List<RadioGroup>();
        private const int NumberOfDisplayGroups = 8;
        public static double HorizontalButtonSpacing= 2;

        public enum DisplayData
        {
            SecondaryStudent,
            UniStudent,
            Professional
        }

        public enum TemperatureUnits
        {
            Celsius,
            Fahrenheit,
            Kelvin
        }

        private static bool[,] buttonState = {
            // Off  Middle Adv
            { true, false, true }, // Main                
            { true, true, true }, // FactBox
            { true, false, true }, // Uses
            { false, false, true }, // History
            { false, true, true }, // AtomicData
            { false, false, true }, // Bonds
            { false, false, true }, // Oxidation
            { true, false, true }, // Supply            
            { false, false, true }, // Pressure            
        };

        private static UserMode[,] buttonMode = {
            { UserMode.Introductory, UserMode.Advanced, UserMode.Advanced }, // Main                
            { UserMode.Introductory, UserMode.Intermediate, UserMode.Advanced }, // FactBox
            { UserMode.Introductory, UserMode.Advanced, UserMode.Advanced }, // Uses
            { UserMode.Advanced, UserMode.Advanced, UserMode.Advanced }, // History
            { UserMode.Off, UserMode.Intermediate, UserMode.Advanced }, // AtomicData
            { UserMode.Off, UserMode.Off, UserMode.Advanced }, // Bonds
            { UserMode.Off, UserMode.Off, UserMode.Advanced }, // Oxidation
            { UserMode.Introductory, UserMode.Introductory, UserMode.Advanced }, // Supply            
            { UserMode.Off, UserMode.Off, UserMode.Advanced }, // Pressure            
        };

        //-----------------------------------------------------
        //	SettingsMenu()
        //-----------------------------------------------------
        public SettingsMenu(RelativeLayout fullScreen, Color textColour, Font headingFont, Font regularFont)
        {
            bool handsetIOS = ((AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) && (Device.OS == TargetPlatform.iOS));

            headingFont = headingFont.WithSize(headingFont.FontSize * 1.1);
            regularFont = regularFont.WithSize(regularFont.FontSize * ((AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) ? 1.4 : 1.1));

            ScrollViewPlus scroll = new ScrollViewPlus();      

            // Heading
            LabelPlus heading = new LabelPlus()
            {
                Text = i18n.Translate("menus.settings.settings"),
                Font = headingFont.WithSize(headingFont.FontSize * 1.4),
                TextColor = textColour
            };
            Children.Add(heading,
                Constraint.Constant(HorizontalIndent),
                Constraint.Constant(handsetIOS ? 20 : AppGeneral.TopIndent),
                RelativeConstraint.layout_match_parent_width(2 * HorizontalIndent),
                null
                );

			SelectorButton doneButton = new SelectorButton(i18n.Translate("menus.settings.done"), textColour, regularFont);
            Children.Add(doneButton,
                RelativeConstraint.layout_align_parent_right(doneButtonWidth, 10),
                RelativeConstraint.layout_alignTop(heading, 4),
                Constraint.Constant(doneButtonWidth)
            );
            doneButton.Clicked += (sender, e) =>
                {
                    (Parent as SlideInMenu).Close();
                    AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
                };

            Children.Add(scroll,
                            Constraint.Constant(HorizontalIndent),
                            RelativeConstraint.layout_below(heading, VerticalSpacing),
                            RelativeConstraint.layout_match_parent_width(2 * HorizontalIndent),
                            Constraint.RelativeToView(heading, (parent, sibling) => { return parent.Height - sibling.Y - sibling.Height - VerticalSpacing; })
                       );

            AppGeneral.Instance.BackActionList.Clear();
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
            //----   Temperature Display   ----        

            RelativeLayout settingsPage = new RelativeLayout();

            LabelPlus temperatureLabel = new LabelPlus()
            {
                Text = i18n.Translate("menus.settings.tempUnits"),
                Font = headingFont,
                TextColor = textColour
            };

            settingsPage.Children.Add(temperatureLabel,
                Constraint.Constant(0),
                Constraint.Constant(0)
            );

			SelectorButton celsiusButton = new SelectorButton(i18n.Translate("menus.settings.celsius"), textColour, regularFont, TemperatureMode.C);
            celsiusButton.A11y = i18n.Translate("buttons.c");
            settingsPage.Children.Add(celsiusButton,
                RelativeConstraint.layout_alignLeft(temperatureLabel),
                RelativeConstraint.layout_below(temperatureLabel,ShortVerticalSpacing),
                Constraint.RelativeToParent((parent) => { return CalculateTemperatureButtonWidth(parent); }));

			SelectorButton fahrenheitButton = new SelectorButton(i18n.Translate("menus.settings.fahrenheit"), textColour, regularFont, TemperatureMode.F);
            fahrenheitButton.A11y = i18n.Translate("buttons.f");
            settingsPage.Children.Add(fahrenheitButton,
                RelativeConstraint.layout_toRightOf(celsiusButton, HorizontalButtonSpacing),
                RelativeConstraint.layout_alignTop(celsiusButton),
                Constraint.RelativeToParent((parent) => { return CalculateTemperatureButtonWidth(parent); }));

            SelectorButton kelvinButton = new SelectorButton(i18n.Translate("menus.settings.kelvin"), textColour, regularFont, TemperatureMode.K);
            kelvinButton.A11y = i18n.Translate("menus.settings.kelvin_a");
            settingsPage.Children.Add(kelvinButton,
                RelativeConstraint.layout_toRightOf(fahrenheitButton, HorizontalButtonSpacing),
                RelativeConstraint.layout_alignTop(celsiusButton),
                Constraint.RelativeToParent((parent) => { return CalculateTemperatureButtonWidth(parent); }));

            TemperatureGroup = new RadioGroup
            (
                false,
                celsiusButton,
                fahrenheitButton,
                kelvinButton
            );

            switch (UserSettings.Instance.TempMode)
            {
                case TemperatureMode.C: TemperatureGroup.CurrentIndex = 0; break;
                case TemperatureMode.F: TemperatureGroup.CurrentIndex = 1; break;
                case TemperatureMode.K: TemperatureGroup.CurrentIndex = 2; break;
            }

            TemperatureGroup.RadioSelectionChanged += (group, newSelection, previousSelection) =>
            {
                ApplyChanges();
            };

            //----   Data Display   ----

            LabelPlus displayTitle = new LabelPlus()
            {
                Text = i18n.Translate("menus.settings.displayData"),
                Font = headingFont,
                TextColor = textColour
            };
            settingsPage.Children.Add(displayTitle,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(celsiusButton, VerticalSpacing)
           );

			SelectorButton introButton = new SelectorButton(i18n.Translate("menus.settings.introductory"), textColour, regularFont, UserMode.Introductory);
            settingsPage.Children.Add(introButton,
                RelativeConstraint.layout_alignLeft(displayTitle),
                RelativeConstraint.layout_below(displayTitle, ShortVerticalSpacing),
                RelativeConstraint.layout_match_parent_width()
           );

			SelectorButton midButton = new SelectorButton(i18n.Translate("menus.settings.intermediate"), textColour, regularFont, UserMode.Intermediate);
            settingsPage.Children.Add(midButton,
                RelativeConstraint.layout_alignLeft(introButton),
                RelativeConstraint.layout_below(introButton, ShortVerticalSpacing),
                RelativeConstraint.layout_match_parent_width()
           );

			SelectorButton advancedButton = new SelectorButton(i18n.Translate("menus.settings.advanced"), textColour, regularFont, UserMode.Advanced);
            settingsPage.Children.Add(advancedButton,
                RelativeConstraint.layout_alignLeft(introButton),
                RelativeConstraint.layout_below(midButton, ShortVerticalSpacing),
                RelativeConstraint.layout_match_parent_width()
           );
            
            RadioGroup displayGroup = new RadioGroup
            (
                false,
                introButton,
                midButton,
                advancedButton
            );

            switch (UserSettings.Instance.AppMode)
            {
                case UserMode.Introductory: displayGroup.CurrentIndex = 0; break;
                case UserMode.Intermediate: displayGroup.CurrentIndex = 1; break;
                case UserMode.Advanced: displayGroup.CurrentIndex = 2; break;
            }

            displayGroup.RadioSelectionChanged += (group, newSelection, previousSelection) =>
            {
                UserSettings.Instance.AppMode = ((UserMode)displayGroup.CurrentlySelectedButton.Action);

                for (int i = 0; i <= NumberOfDisplayGroups; i++)
                {
                    setDisplayOption(i, buttonMode[i, (int)(UserMode)displayGroup.CurrentlySelectedButton.Action]);
                }
                UpdateDisplayGroups();

                AnalyticsHelper.Instance.TrackItem("Settings", UserSettings.Instance.AppMode.ToString(), AnalyticsHelper.AnalyticsType.Event);
            };

            // Advanced settings

            LabelPlus previousHeader = null;

            for (int i = 0; i <= NumberOfDisplayGroups; i++)
            {
                String option = getDisplayOptionName(i);

                LabelPlus dataLabel = new LabelPlus()
                {
                    Text = option,
                    TextColor = textColour,
                    Font = regularFont
                };

                settingsPage.Children.Add(dataLabel,
                    Constraint.Constant(0),
                    RelativeConstraint.layout_below((previousHeader == null) ? advancedButton : previousHeader, VerticalSpacing + 10)
                    );

				SelectorButton advancedButton2 = new SelectorButton(i18n.Translate("menus.settings.full"), textColour, regularFont, UserMode.Advanced);
                advancedButton2.IsEnabled = buttonState[i, 2];
                advancedButton2.A11yEnabled = advancedButton2.IsEnabled;
                advancedButton2.A11y = i18n.Translate("menus.settings.full_a"); 


                settingsPage.Children.Add(advancedButton2,
                     RelativeConstraint.layout_align_parent_right(60),
                    RelativeConstraint.layout_alignTop(dataLabel, -regularFont.FontSize/ 2.0),
                    Constraint.Constant(60)
                    );
	
				SelectorButton midButton2 = new SelectorButton(i18n.Translate("menus.settings.med"), textColour, regularFont, UserMode.Intermediate);
                midButton2.IsEnabled = buttonState[i, 1];
                midButton2.A11yEnabled = midButton2.IsEnabled;
                midButton2.A11y = i18n.Translate("menus.settings.med_a");

                settingsPage.Children.Add(midButton2,
                    RelativeConstraint.layout_toLeftOf(advancedButton2, 70),
                    RelativeConstraint.layout_alignTop(dataLabel, -regularFont.FontSize/ 2.0),
                    Constraint.Constant(60)
                    );

				SelectorButton introButton2 = new SelectorButton(i18n.Translate("menus.settings.basic"), textColour, regularFont, UserMode.Introductory);
                introButton2.IsEnabled = buttonState[i, 0];
                introButton2.A11yEnabled = introButton2.IsEnabled;
                introButton2.A11y = i18n.Translate("menus.settings.basic_a");

                settingsPage.Children.Add(introButton2,
                    RelativeConstraint.layout_toLeftOf(midButton2, 70),
                    RelativeConstraint.layout_alignTop(dataLabel, -regularFont.FontSize/ 2.0),
                    Constraint.Constant(60)
                    );

                RadioGroup dataGroup = new RadioGroup
                (
                    true,
                    introButton2,
                    midButton2,
                    advancedButton2
                );

                DisplayGroup.Add(dataGroup);

                dataGroup.RadioSelectionChanged += (grp, newSelection, previousSelection) =>
                {
                    int index = DisplayGroup.IndexOf(grp);
                    UserMode mode = UserMode.Off;
                    if (newSelection != null)
                    {
                        mode = ((UserMode)newSelection.Action);
                    }
                    setDisplayOption(index, mode);
                };

                previousHeader = dataLabel;
            }

            UpdateDisplayGroups();

            SelectorButton aboutButton = new SelectorButton(i18n.Translate("menus.about.aboutThisApp"), textColour, regularFont);
            settingsPage.Children.Add(aboutButton,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(previousHeader, VerticalSpacing * 2),
                RelativeConstraint.layout_match_parent_width()
                );
            aboutButton.Clicked += (sender, e) =>
            {
                AboutMenu.OpenAbout(fullScreen, textColour, headingFont, regularFont);
                AnalyticsHelper.Instance.TrackItem("About", AnalyticsHelper.AnalyticsType.ViewPage);
            };

            SelectorButton resetButton = new SelectorButton(i18n.Translate("menus.reset"), textColour, regularFont);
            settingsPage.Children.Add(resetButton,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(aboutButton, VerticalSpacing),
                RelativeConstraint.layout_match_parent_width()
                );
            resetButton.Clicked += (sender, e) =>
            {
                SettingsController.Instance().OnClearAll();
                UserSettings.Instance.Reset();
                (Parent as SlideInMenu).Close();
                AnalyticsHelper.Instance.TrackItem("Settings", "Reset all app settings tapped", AnalyticsHelper.AnalyticsType.Event);
            };

            AnalyticsHelper.Instance.TrackItem("Settings", AnalyticsHelper.AnalyticsType.ViewPage);

            Switch settingSwitch = new Switch();
            settingSwitch.IsToggled = UserSettings.Instance.SyncEnabled;
            settingSwitch.Toggled += (object sender, ToggledEventArgs e) =>
            {
                UserSettings.Instance.SyncEnabled = settingSwitch.IsToggled;
            };
            settingSwitch.MinimumWidthRequest = 100;
            settingsPage.Children.Add(settingSwitch,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(resetButton, VerticalSpacing),
                Constraint.Constant(100)

               );

            LabelPlus toggleLabel = new LabelPlus()
            {
                FontFamily = "MuseoSans-700",
                FontSize = regularFont.FontSize,
                Text = i18n.Translate("menus.disable_sync"),
                TextColor = Color.White
            };
            settingsPage.Children.Add(toggleLabel,
                RelativeConstraint.layout_toRightOf(settingSwitch, 10),
                RelativeConstraint.layout_below(resetButton, VerticalSpacing + 6),
                null,
                null
                );


            Switch usageTrackingSwitch = new Switch();
            usageTrackingSwitch.IsToggled = UserSettings.Instance.UsageTrackingEnabled;
            usageTrackingSwitch.Toggled += (object sender, ToggledEventArgs e) =>
            {
                UserSettings.Instance.UsageTrackingEnabled = usageTrackingSwitch.IsToggled;
            };
            usageTrackingSwitch.MinimumWidthRequest = 100;
            settingsPage.Children.Add(usageTrackingSwitch,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(settingSwitch, VerticalSpacing),
                Constraint.Constant(100)

                );

            LabelPlus usageTrackingToggleLabel = new LabelPlus()
            {
                FontFamily = "MuseoSans-700",
                FontSize = regularFont.FontSize,
                Text = i18n.Translate("menus.disable_usage_tracking"),
                TextColor = Color.White
            };
            settingsPage.Children.Add(usageTrackingToggleLabel,
                RelativeConstraint.layout_toRightOf(usageTrackingSwitch, 10),
                RelativeConstraint.layout_below(settingSwitch, VerticalSpacing + 6),
                null,
                null
                );


            LabelPlus versionLabel = new LabelPlus()
            {
                Text = i18n.Translate("menus.settings.version") + ": " + AppGeneral.Instance.Version,
                XAlign = TextAlignment.End,
                YAlign = TextAlignment.Start,
                TextColor = textColour,
                Font = regularFont
            };
            settingsPage.Children.Add(versionLabel,
                Constraint.Constant(0),
                RelativeConstraint.layout_below(usageTrackingSwitch, VerticalSpacing),
                RelativeConstraint.layout_match_parent_width()
                );

            settingsPage.Children.Add(new LabelPlus()
            {
                Text = i18n.Translate("menus.settings.lastsync") + ": " + UserSettings.Instance.LastSync.ToLocalTime(),
                XAlign = TextAlignment.End,
                YAlign = TextAlignment.Start,
                TextColor = textColour,
                Font = regularFont
            },
                Constraint.Constant(0),
                RelativeConstraint.layout_below(versionLabel, VerticalSpacing),
                RelativeConstraint.layout_match_parent_width(),
                Constraint.Constant(40)

                );


            scroll.Content = settingsPage;

            scroll.IsClippedToBounds = true;

            // Without this on iOS the scroll view does not work
            scroll.ShowVerticalScrollBar = true;
        }

        //-----------------------------------------------------
        //	UpdateDisplayGroups()
        //-----------------------------------------------------
        private void UpdateDisplayGroups()
        {
            for (int i = 0; i <= NumberOfDisplayGroups; i++)
            {
                switch (getDisplayOption(i))
                {
                    case UserMode.Introductory: DisplayGroup[i].CurrentIndex = 0; break;
                    case UserMode.Intermediate: DisplayGroup[i].CurrentIndex = 1; break;
                    case UserMode.Advanced: DisplayGroup[i].CurrentIndex = 2; break;
                    case UserMode.Off: DisplayGroup[i].ClearSelection(); break;
                }
            }
        }

        //-----------------------------------------------------
        //	CalculateTemperatureButtonWidth()
        //-----------------------------------------------------
        private double CalculateTemperatureButtonWidth(Layout parent)
        {
            return (parent.Width - 2 * HorizontalButtonSpacing) / 3;
        }

        //-----------------------------------------------------
        //	ApplyChanges()
        //-----------------------------------------------------
        private void ApplyChanges()
        {
            UserSettings.Instance.TempMode = (TemperatureMode)TemperatureGroup.CurrentlySelectedButton.Action;

            AnalyticsHelper.Instance.TrackItem("Settings", "Temperature " + TemperatureGroup.CurrentlySelectedButton.Text, AnalyticsHelper.AnalyticsType.Event);
        }

        //-----------------------------------------------------
        //	getDisplayOptionName()
        //-----------------------------------------------------
        private String getDisplayOptionName(int index)
        {
            switch (index)
            {
                case 0: return i18n.Translate("menus.settings.basicFacts");
                case 1: return i18n.Translate("panel.fact_box");
                case 2: return i18n.Translate("panel.uses");
                case 3: return i18n.Translate("panel.history");
                case 4: return i18n.Translate("panel.atomic_data");
                case 5: return i18n.Translate("panel.bond");
                case 6: return i18n.Translate("menus.settings.oxidation");
                case 7: return i18n.Translate("panel.supply");
                case 8: return i18n.Translate("menus.settings.pressure");
            }
            return null;
        }

        //-----------------------------------------------------
        //	setAllDisplayOptions()
        //-----------------------------------------------------
        public static void setAllDisplayOptions(UserMode level)
        {
            for (int i = 0; i <= NumberOfDisplayGroups; i++)
            {
                setDisplayOption(i, buttonMode[i, (int)level]);
            }
        }

        //-----------------------------------------------------
        //	setDisplayOption()
        //-----------------------------------------------------
        private static void setDisplayOption(int index, UserMode level)
        {
            switch (index)
            {
                case 0: // Main
                    UserSettings.Instance.Main = level;                    
                    break;
                case 1: // FactBox
                    UserSettings.Instance.FactBox = level;                    
                    break;
                case 2: // Uses
                    UserSettings.Instance.Uses = level;                    
                    break;
                case 3: // History
					UserSettings.Instance.History = level;                    
                    break;
                case 4: // AtomicData
					UserSettings.Instance.AtomicData = level;                    
                    break;
                case 5: // Bonds
					UserSettings.Instance.Bonds = level;                    
                    break;
                case 6: // Oxidation
					UserSettings.Instance.Oxidation = level;                    
                    break;
                case 7: // Supply
					UserSettings.Instance.Supply = level;                    
                    break;
                case 8: // Pressure
					UserSettings.Instance.Pressure = level;                    
                    break;
            }
        }

        //-----------------------------------------------------
        //	getDisplayOption()
        //-----------------------------------------------------
		private UserMode getDisplayOption(int index)
        {
            switch (index)
            {
                // Main
                case 0: return UserSettings.Instance.Main;
                // FactBox
				case 1: return UserSettings.Instance.FactBox;
                // Uses
				case 2: return UserSettings.Instance.Uses;
                // History
				case 3: return UserSettings.Instance.History;
                // Atomic Data
				case 4: return UserSettings.Instance.AtomicData;
                // Bonds
				case 5: return UserSettings.Instance.Bonds;
                // Oxidation
				case 6: return UserSettings.Instance.Oxidation;
                // Supply
				case 7: return UserSettings.Instance.Supply;
                // Pressure
				case 8: return UserSettings.Instance.Pressure;
            }
			return UserMode.Advanced;
        }

        //-----------------------------------------------------
        //	onBackPressed()
        //-----------------------------------------------------
        private void onBackPressed()
        {
            SlideInMenu parentMenu = this.Parent as SlideInMenu;

            if (parentMenu != null)
            {
                parentMenu.Close();
                System.GC.Collect();
                if (MainPageTablet.Instance() != null)
                {
                    MainPageTablet.Instance().MainFrameA11yEnabled(true);
                }

                AnalyticsHelper.Instance.TrackItem("Settings close tapped", AnalyticsHelper.AnalyticsType.Event);
                AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
            }
        }
        
    }
}
