using SolteLin;
using System;
using Xamarin.Forms;

namespace ObtaRo
{
    /// <summary>
    /// A class used to create a button which looks like the buttons used in Google Play store,
    /// Apple store and Microsoft store app. 
    /// </summary>
    public class SelectorButton : Button
    {
        /// <summary>
        /// Default and enabled both start true, and the label starts null, so an unset button keeps
        /// its platform accessibility behaviour.
        /// </summary>
        public static readonly BindableProperty A11yDefaultProperty =
        BindableProperty.Create<SelectorButton, bool>(p => p.A11yDefault, true, BindingMode.OneWay);

        public static readonly BindableProperty A11yEnabledProperty =
        BindableProperty.Create<SelectorButton, bool>(p => p.A11yEnabled, true, BindingMode.OneWay);

        public static readonly BindableProperty A11yProperty =
        BindableProperty.Create<SelectorButton, string>(p => p.A11y, null, BindingMode.OneWay);

        public bool A11yDefault
        {
            get { return (bool)GetValue(A11yDefaultProperty); }
            set { SetValue(A11yDefaultProperty, value); }
        }

        public bool A11yEnabled
        {
            get { return (bool)GetValue(A11yEnabledProperty); }
            set { SetValue(A11yEnabledProperty, value); }
        }

        public string A11y
        {
            get { return (string)GetValue(A11yProperty); }
            set { SetValue(A11yProperty, value); }
        }

        /// <summary>
        /// Marks the button selected or unselected.
        /// </summary>
        private bool Selected;

        /// <summary>
        /// to add extra padding around the text (to grow button vertically) - used when no height specified
        /// </summary>
        private double ExtraPadding;

        /// <summary>
        /// The background color to use when the button is not selected
        /// </summary>
        private Color? OverrideInactiveBackgroundColour = null;

        /// <summary>
        /// Specifies whether the button is selected or not
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return Selected;
            }
            set
            {
                Selected = value;
                // The colour is refreshed on every set, even when the value is unchanged.
                Update();
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SelectorButton()
        {
        }

        /// <summary>
        /// Constructor for a button with text, a foreground color, font, and value of padding.
        /// </summary>
        /// <param name='text'>The button text</param>
        /// <param name='textColour'>The foreground colour to use when unselected</param>
        /// <param name='buttonFont'>The button font</param>
        /// <param name="extraPadding">extra padding, not normally used since we get padding provided by default on most platform</param>
        /// <param name='action'>The action</param>
        /// <param name='AutoNetDisable'>If disable on no network then auto enable/disable</param>
        public SelectorButton(string text, Color textColour, Font buttonFont, double extraPadding, Enum action = null, bool AutoNetDisable = false)
        {
            ExtraPadding = extraPadding;
            Image = null;
            // Init sets HeightRequest after the font, so ExtraPadding must be assigned first to be
            // counted.
            Init(text, textColour, buttonFont, action, AutoNetDisable);
        }

        /// <summary>
        /// Constructor for a button with text, a foreground color, font.
        /// </summary>
        /// <param name='text'>The button text</param>
        /// <param name='textColour'>The foreground colour to use when unselected</param>
        /// <param name='buttonFont'>The button font</param>
        /// <param name='action'>The action</param>
        public SelectorButton(string text, Color textColour, Font buttonFont, Enum action = null, bool AutoNetDisable = false)
        {
            Image = null;
            Init(text, textColour, buttonFont, action, AutoNetDisable);
        }

        /// <summary>
        /// Constructor for a button with a small image, no text
        /// </summary>
        /// <param name='image'>name of the image, appropriate for Android and Apple</param>
        /// <param name='buttonFontHeight'>The button font height</param>
        /// <param name='action'>The action</param>
        public SelectorButton(string image, double buttonFontHeight, Enum action = null, bool AutoNetDisable = false)
        {
            Image = image;
            Font = Font.SystemFontOfSize(buttonFontHeight);
            // Image is set and Text left null, so the height is just the font size with no 16-unit
            // text allowance.
            HeightRequest = RequiredHeight();
            Init(action, AutoNetDisable);
        }

        private void Init(string text, Color textColour, Font buttonFont, Enum action, bool AutoNetDisable = false)
        {
            Text = text;
            TextColor = textColour;
            Font = buttonFont;
            Init(action, AutoNetDisable);
            HeightRequest = RequiredHeight();
        }

        private void Init(Enum action, bool AutoNetDisable = false)
        {
            Action = action;
            BorderRadius = 0;

            if (AutoNetDisable)
            {
                // The handler holds this button only weakly, so the shared AppGeneral instance does
                // not keep a closed page's button alive; once it is gone the handler drops itself.
                IsEnabled = AppGeneral.Instance.NetworkStatus;
                var self = new WeakReference<SelectorButton>(this);
                Action<bool> handler = null;
                handler = (status) =>
                {
                    if (self.TryGetTarget(out SelectorButton button)) button.IsEnabled = status;
                    else AppGeneral.Instance.NetworkStatusEvent -= handler;
                };
                AppGeneral.Instance.NetworkStatusEvent += handler;
            }

            Update();
        }

        /// <summary>
        /// Used when the every button in the group interacts in the same way and so wanted the same color but its different to the standard
        /// </summary>
        /// <param name="colour"></param>
        public void SetOverrideInactiveBackgroundColour(Color colour)
        {
            // Only used while unselected; the selected colour always wins.
            OverrideInactiveBackgroundColour = colour;
            Update();
        }

        /// <summary>
        /// Updates the button appearance when the selected state changes
        /// </summary>
        public void Update()
        {
            if (Selected)
            {
                BackgroundColor = AppGeneral.ButtonSelected;
            }
            else
            {
                if (OverrideInactiveBackgroundColour.HasValue)
                {
                    BackgroundColor = OverrideInactiveBackgroundColour.Value;
                }
                else
                {
                    BackgroundColor = AppGeneral.ButtonBackgroundGrey;
                }
            }
        }

        public double RequiredHeight()
        {
            // Worked example: a 14-point text button with no extra padding gets 14 + 16 = 30.
            double height = Font.FontSize + ExtraPadding;
            if (Text != null && Image == null)
            {
                height += 16;
            }
            return height;
        }

        /// <summary>
        /// Matches RequiredHeight for a text button with no extra padding, so callers can size
        /// layouts before creating one.
        /// </summary>
        public static double CalculateHeightForTextOnlyButton(Font font)
        {
            return font.FontSize + 16.0;
        }

        public Enum Action
        {
            get { return OurAction; }
            set { OurAction = value; }
        }

        private Enum OurAction;
    }
}
