/*
 * Builds a menu with a welcome heading, a blurb and three mode buttons stacked below one another
 * and joined in a RadioGroup. Picking a button stores its UserMode as the app mode, applies the
 * matching display options, closes the SlideInMenu that holds this view and forces a garbage
 * collection.
 */
using System;

using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
    // ==============================================================
    public class WelcomeMenu : RelativeLayout
    {
        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =

        public WelcomeMenu(Color textColour, Font headingFont, Font regularFont) 
        {
            BackgroundColor = AppGeneral.HomeBackgroundGrey;

            // The heading font becomes 1.2 times the size passed in.
            headingFont = headingFont.WithSize(headingFont.FontSize * 1.2);
            regularFont = headingFont.WithSize(regularFont.FontSize * 1.3);
            Label heading = new LabelPlus { 
                Text = i18n.Translate("menus.welcome.welcomeTitle"), 
                Font = headingFont, 
                TextColor = textColour,
            };
            Children.Add(heading, Constraint.Constant(SettingsMenu.HorizontalIndent), Constraint.Constant(AppGeneral.TopIndent), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            Label body = new LabelPlus {
                Text = i18n.Translate("menus.welcome.welcomeBlurb"),
                Font = regularFont,
                TextColor = textColour,
            };
            Children.Add(body, Constraint.Constant(SettingsMenu.HorizontalIndent), RelativeConstraint.layout_below(heading, SettingsMenu.VerticalSpacing), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            // Each button carries its UserMode as its action, and the selection handler reads it
            // back from Action.
            SelectorButton intro = new SelectorButton(i18n.Translate("menus.settings.introductory"), textColour, regularFont, UserMode.Introductory) ;
            Children.Add(intro, Constraint.Constant(SettingsMenu.HorizontalIndent), RelativeConstraint.layout_below(body, SettingsMenu.ShortVerticalSpacing), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            SelectorButton intermediate = new SelectorButton(i18n.Translate("menus.settings.intermediate"), textColour, regularFont, UserMode.Intermediate);
            Children.Add(intermediate, Constraint.Constant(SettingsMenu.HorizontalIndent), RelativeConstraint.layout_below(intro, SettingsMenu.ShortVerticalSpacing), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            SelectorButton advanced = new SelectorButton(i18n.Translate("menus.settings.advanced"), textColour, regularFont, UserMode.Advanced);
            Children.Add(advanced, Constraint.Constant(SettingsMenu.HorizontalIndent), RelativeConstraint.layout_below(intermediate, SettingsMenu.ShortVerticalSpacing), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            // The handler casts Parent to SlideInMenu, so this menu must be placed directly inside
            // one before a selection is made.
            RadioGroup mode = new RadioGroup(false, intro, intermediate, advanced);
            mode.RadioSelectionChanged += (RadioGroup group, SelectorButton newSelection, SelectorButton previousSelection) => {
                // The mode is saved before the display options are applied, and both happen before
                // the menu closes.
                UserSettings.Instance.AppMode = (UserMode)newSelection.Action;
                SettingsMenu.setAllDisplayOptions(UserSettings.Instance.AppMode);
                ((SlideInMenu)Parent).Close();
                GC.Collect();
            };
        }
    }
}
