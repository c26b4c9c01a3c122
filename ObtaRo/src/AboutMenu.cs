/*
 * Builds the full-screen About overlay. OpenAbout places an AboutMenu over the whole of a target
 * layout, makes the target visible, and hides it again when the menu raises Closed. The menu
 * stacks a heading, a cross button and a web view that fills the rest of the height. It registers
 * its close routine as a back action, so both the cross and the hardware back button end in
 * onBackPressed, which raises Closed, logs analytics and detaches the menu. The file also holds
 * Podcast, a view that carries a URL and relays a Cancel request, and WebViewFromResource, a
 * WebView that keeps its resource file name.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
    public class Podcast : View
    {
        public string Url;

        public event Action Cancel = null;
        public Podcast(string url)
        {
            Url = url;
        }
        /// <summary>
        /// Raises Cancel; with no subscribers the null check makes this do nothing.
        /// </summary>
        public void onCancel()
        {
            if (Cancel != null) {
                Cancel();
            }
        }
    }
    // ==============================================================
    public class AboutMenu : RelativeLayout
    {
        /// <summary>
        /// Raised by onBackPressed before the menu detaches itself; OpenAbout uses it to hide the
        /// target layout again.
        /// </summary>
        public event SlideInMenu.ClosedHandler Closed = null;
        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =
        public static void OpenAbout(RelativeLayout target, Color textColour, Font headingFont, Font regularFont)
        {
            // A null target makes this do nothing. Closed is subscribed after the menu is added,
            // which is in time because closing only comes from a later tap on the cross or a back
            // press.
            if (target != null) {
                AboutMenu menu = new AboutMenu(textColour, headingFont, regularFont);
                target.Children.Add(menu, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
                target.IsVisible = true;
                target.ForceLayout();

                menu.Closed += () => {
                    target.IsVisible = false;
                };
            }
        }
        // = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = = =

        public AboutMenu(Color textColour, Font headingFont, Font regularFont)
        {
            // The cross is sized from the heading font: a 20 point heading gives 28, and its
            // square button is 28 × 1.3 = 36.4 on each side.
            double crossSize = headingFont.FontSize * 1.4;
            BackgroundColor = AppGeneral.HomeBackgroundGrey;
            // On iOS phones the heading and cross sit a fixed 20 from the top instead of at
            // AppGeneral.TopIndent.
            bool iOSphone = ((AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone) && Device.OS == TargetPlatform.iOS);

            Label heading = new LabelPlus {
                Text = i18n.Translate("menus.about.aboutThisApp"),
                Font = headingFont.WithSize(headingFont.FontSize * 1.4),
                TextColor = textColour,
            };
            Children.Add(heading, Constraint.Constant(SettingsMenu.HorizontalIndent), Constraint.Constant(iOSphone ? 20 : AppGeneral.TopIndent), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent));

            SelectorButton close = new SelectorButton("crossWithDropShadow", crossSize) {
                A11y = i18n.Translate("buttons.cross"),
                BackgroundColor = Color.Transparent,
            };
            Children.Add(close, RelativeConstraint.layout_align_parent_right(crossSize * 1.3, SettingsMenu.HorizontalIndent), Constraint.Constant(iOSphone ? 20 : AppGeneral.TopIndent), Constraint.Constant(crossSize * 1.3), Constraint.Constant(crossSize * 1.3));
            // The cross closes through the same routine as the back button, then takes that
            // routine off the back action list so the list no longer holds this menu once it has
            // closed.
            close.Clicked += (sender, e) => {
                onBackPressed();
                AppGeneral.Instance.BackActionList.Remove(onBackPressed);
            };

            WebViewFromResource webview = new WebViewFromResource("About.html");
            // The height is whatever remains below the heading: a parent 800 high, a heading at Y
            // 20 with height 40 and spacing 10 give 800 − 20 − 40 − 10 = 730.
            Children.Add(webview, Constraint.Constant(SettingsMenu.HorizontalIndent), RelativeConstraint.layout_below(heading, SettingsMenu.VerticalSpacing), RelativeConstraint.layout_match_parent_width(2 * SettingsMenu.HorizontalIndent), Constraint.RelativeToView(heading, (parent, sibling) => { return parent.Height - sibling.Y - sibling.Height - SettingsMenu.VerticalSpacing; }));
            // Registered as a back action so the hardware back button closes the menu like the
            // cross does; the cross unregisters it.
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
        }

        /// <summary>
        /// Raises Closed and logs the close tap and a Settings page view, but only when something
        /// listens to Closed; the menu is removed from its parent either way. Parent is cast to
        /// RelativeLayout, matching how OpenAbout adds it.
        /// </summary>
        private void onBackPressed()
        {
            if (Closed != null) {
                Closed();
                AnalyticsHelper.Instance.TrackItem("About close tapped", AnalyticsHelper.AnalyticsType.Event);
                AnalyticsHelper.Instance.TrackItem("Settings", AnalyticsHelper.AnalyticsType.ViewPage);

            }
            if (Parent != null) {
                ((RelativeLayout)Parent).Children.Remove(this);
            }
        }
    }
    // ==============================================================
    // A wrapper around WebView that remembers its html resource file name
    public class WebViewFromResource : WebView
    {
        public string ResourceFileName = null;

        public WebViewFromResource(string resourceFileName)
            : base()
        {
            ResourceFileName = resourceFileName;
        }
    }
}
