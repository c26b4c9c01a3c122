/*
 * Shows a modal warning panel over a target layout and reports how the user left it. OpenViewer
 * builds a WarningBox covering the target, makes the target visible and returns the box, or
 * returns null when message or target is null. The panel stacks a title, the message, an optional
 * switch with a question, and Continue and Cancel buttons. The cross, Cancel and the hardware back
 * button close it as declined, and Continue closes it as accepted. On closing it hides the target,
 * detaches itself, raises Setting with the switch state if accepted with a question shown, then
 * raises Closed.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
    // ==============================================================
    public class WarningBox : RelativeLayout
    {
        /// <summary>
        /// Raised with the switch state only on Continue, only when a question row exists, and
        /// always before Closed.
        /// </summary>
        public event Action<bool> Setting = null;
        /// <summary>
        /// Raised with true for Continue, and with false for the cross, Cancel or back.
        /// </summary>
        public event Action<bool> Closed = null;
        public const double BorderPadding = 20;

        private SelectorButton underlay;
        private BoxView box;
        private RelativeLayout content; 
        private LabelPlus titleLabel;
        private LabelPlus messageLabel;
        private Switch settingSwitch;
        private LabelPlus questionLabel;
        private SelectorButton cancelButton;
        private SelectorButton continueButton;
        /// <summary>
        /// The layout passed to OpenViewer; Close hides it.
        /// </summary>
        private View targetView;

        public static WarningBox OpenViewer(string title, string message, RelativeLayout target, double controlSize, string question = null)
        {
            if (message != null && target != null) {
                WarningBox box = new WarningBox(title, message, target, controlSize, question);
                target.Children.Add(box, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
                target.IsVisible = true;
                target.BackgroundColor = Color.Transparent;
                target.ForceLayout();
                return box;
            }
            return null;
        }

        private WarningBox(string title, string message, RelativeLayout target, double controlSize, string question)
        {
            targetView = target;
            double crossSize = controlSize * 1.4;
            // Side margin as a share of usable width: 10% on phones and 40% otherwise, so a usable
            // width of 1000 gives 100 or 400. Half of it sets the panel's left offset.
            int horizontalMargin = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? (int)(AppGeneral.Instance.UsableWidth * 0.1) : (int)(AppGeneral.Instance.UsableWidth * 0.4);
            int height = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone ? AppGeneral.Instance.UsableHeight : AppGeneral.Instance.UsableHeight;

            BackgroundColor = Color.Transparent;

            underlay = new SelectorButton { A11yDefault = false };
            underlay.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            underlay.Opacity = 0.8;
            // When AlphaOn is set, a nearly transparent black box is added first, so it lies
            // beneath the grey underlay.
            if (AppGeneral.Instance.AlphaOn) {
                box = new BoxView();
                box.BackgroundColor = Color.Black;
                box.Opacity = 0.01;
                Children.Add(box, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
            }
            content = new RelativeLayout();
            content.BackgroundColor = AppGeneral.HomeBackgroundGrey;
            Children.Add(underlay, Constraint.Constant(0), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(), RelativeConstraint.layout_match_parent_height());
            Children.Add(content, Constraint.Constant(horizontalMargin / 2), Constraint.Constant(0), RelativeConstraint.layout_match_parent_width(horizontalMargin), Constraint.Constant(height));


            titleLabel = new LabelPlus {
                FontFamily = "MuseoSans-700", 
                FontSize = crossSize, 
                Text = title,  
                TextColor = Color.White,
            };
            content.Children.Add(titleLabel, Constraint.Constant(BorderPadding), Constraint.Constant(BorderPadding), RelativeConstraint.layout_match_parent_width(40));
            messageLabel = new LabelPlus {
                FontFamily = "MuseoSans-500",
                FontSize = 16,
                Text = message + "\n\n" , 
                TextColor = Color.White,
            };

            content.Children.Add(messageLabel, Constraint.Constant(BorderPadding), RelativeConstraint.layout_below(titleLabel, BorderPadding), RelativeConstraint.layout_match_parent_width(40));

            // below tracks the lowest view so far, so the buttons land under the question row when
            // there is one and under the message otherwise.
            View below = messageLabel;

            // With a question, a 100-wide switch goes under the message and the question text sits
            // to its right at the same height.
            if (question != null) {
                settingSwitch = new Switch();
                settingSwitch.MinimumWidthRequest = 100;
                content.Children.Add(settingSwitch, Constraint.Constant(BorderPadding), RelativeConstraint.layout_below(below, BorderPadding), Constraint.Constant(100));
                questionLabel = new LabelPlus {
                    FontFamily = "MuseoSans-500",
                    FontSize = 16,
                    Text = question + "\n\n",
                    TextColor = Color.White,
                };

                content.Children.Add(questionLabel , RelativeConstraint.layout_toRightOf(settingSwitch, BorderPadding), RelativeConstraint.layout_below(below, BorderPadding));
                below = questionLabel;
            }
            
            int buttonWidth = 100;
            continueButton = new SelectorButton("Continue", Color.White, Font.OfSize("MuseoSans-500", 16), 10);
            cancelButton = new SelectorButton("Cancel", Color.White, Font.OfSize("MuseoSans-500", 16), 10);
            content.Children.Add(continueButton, Constraint.Constant(BorderPadding), RelativeConstraint.layout_below(below, BorderPadding), Constraint.Constant(buttonWidth));
            content.Children.Add(cancelButton, RelativeConstraint.layout_toRightOf(continueButton, BorderPadding), RelativeConstraint.layout_below(below, BorderPadding), Constraint.Constant(buttonWidth));

            SelectorButton close = new SelectorButton("crossWithDropShadow", crossSize) {
                A11y = i18n.Translate("buttons.cross"),
                BackgroundColor = Color.Transparent,
            };
            content.Children.Add(close, RelativeConstraint.layout_align_parent_right(crossSize * 1.3, BorderPadding), Constraint.Constant(BorderPadding), Constraint.Constant(crossSize * 1.3), Constraint.Constant(crossSize * 1.3));
            // Only Continue closes with true; every other way out counts as declined.
            close.Clicked += (sender, e) => { Close(false);  };
            cancelButton.Clicked += (sender, e) => { Close(false);};
            continueButton.Clicked += (sender, e) => { Close(true);};

            // Registered so that back closes the box as declined; Close takes it off the list
            // again.
            AppGeneral.Instance.BackActionList.Add(onBackPressed);
        }

        /// <summary>
        /// The teardown runs only while the box is still attached, so a second call just hides the
        /// target again. Setting is raised before Closed, and the back action is removed last.
        /// </summary>
        private void Close(bool ok)
        {
            targetView.IsVisible = false;
            if (Parent != null) {
                ((RelativeLayout)Parent).Children.Remove(this);
                if (ok && questionLabel != null && settingSwitch != null && Setting != null) {
                    Setting(settingSwitch.IsToggled);
                }
                if (Closed != null) {
                    Closed(ok);
                }
                GC.Collect();
                AppGeneral.Instance.BackActionList.Remove(onBackPressed);
            }
        }

        /// <summary>
        /// Back is treated like Cancel, and analytics is told IsDetailsView(false).
        /// </summary>
        private void onBackPressed()
        {
            Close(false);
            AnalyticsHelper.Instance.IsDetailsView(false);
        }
    }

    // ==============================================================
    public class NetworkWarning
    {
        /// <summary>
        /// Fills whatFor into the translated body text. The switch state is stored as
        /// NetworkWarningShown, which only happens when the user presses Continue.
        /// </summary>
        public static WarningBox Open(string whatFor, RelativeLayout target, double controlSize)
        {
            WarningBox box = WarningBox.OpenViewer(i18n.Translate("warn.network_title"), i18n.TranslateParams("warn.network_body", whatFor), target, controlSize, i18n.Translate("warn.network_question")); ;
            box.Setting += (bool setting) => { UserSettings.Instance.NetworkWarningShown = setting; };
            return box;
        }
    }
}
