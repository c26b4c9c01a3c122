/*
 * Shows a summary panel for one chemical element, built in either a tablet or a phone arrangement,
 * with key and value labels, thumbnail images, a large element widget and play, podcast and expand
 * buttons. `Update` stores the current filters, mode and trend, rewrites the key labels for that
 * mode and then forces `SetElement`, which fills the values, images and button visibility for the
 * current element. The tap handlers read the `element` field, so they depend on `SetElement`
 * having run. Detail views go through one static menu and explorer that every instance of the
 * panel shares.
 */
using Xamarin.Forms;
using GC_XamarinLib;
using System.Reflection;
using System;

namespace ObtaRo
{
	/// <summary>
	/// A relative layout that places every child through constraints at construction. Afterwards
	/// only the label text, the visibility of its children and the image sources change.
	/// </summary>
	public class ElementPreview : RelativeLayout, ISettingsClient
	{
		/// <summary>
		/// Margin in layout units used on both sides of most constraints. The literal 20 in
		/// `CalculateImageSize` equals two of these.
		/// </summary>
		private const double Indent = 10;
		private const double HeadingVerticalSpacing = 6;
		/// <summary>
		/// Gap between each tablet thumbnail and the widget between them. The literal 8 in
		/// `CalculateImageSize` equals two of these.
		/// </summary>
		private const double InterImageSpacing = 4;
		/// <summary>
		/// Element currently on display. It stays null until the first `SetElement`, and the click
		/// and tap handlers dereference it.
		/// </summary>
		private ElementSummary element;
		private Color TextColour;
		private Font RegularFont;
		private Font HeadingFont;
		private LabelPlus Title;
		private Image Image1;
		private Image Image2;
		private LargeElementWidget LargeWidget;
		private RelativeLayout Overlays;
		private RelativeLayout FullScreen;
		private SelectorButton PlayButton;
		private SelectorButton PodcastButton;
		/// <summary>
		/// True only for a phone-class device running iOS. The phone layout uses it to pick tighter
		/// button offsets.
		/// </summary>
		bool iPhone;

		/// <summary>
		/// Shared by all previews. Both are created lazily on the first detail request and reused
		/// afterwards.
		/// </summary>
		static ElementExplorer staticExplorer = null;
		static FadeInMenu staticMenu = null;

		LabelPlus KeyLabel1;
		LabelPlus KeyLabel2;
		LabelPlus KeyLabel3;
		LabelPlus KeyLabel4;

		LabelPlus ValueLabel1;
		/// <summary>
		/// Sits in the same slot as `ValueLabel1` on tablets. `SetValuesTrend` shows it instead of
		/// `ValueLabel1` for the density trend on iOS, and `Update` hides it again at the start of
		/// every settings change.
		/// </summary>
		LabelPlus ValueLabel1DensityiPad;
		LabelPlus ValueLabel2;
		LabelPlus ValueLabel3;
		LabelPlus ValueLabel4;

		SelectorButton ClickButton;

		/// <summary>
		/// Starts true so that the first `SetElement` always fills the panel even if nothing has
		/// changed. `Update` and `Refresh` set it again to force a repaint.
		/// </summary>
		bool SetElementForceUpdate = true;

		//Current settings
		Filters CurrentFilters;
		/// <summary>
		/// These values decide which label set `Update` writes and which value setter `SetElement`
		/// calls. The default mode applies until the first `Update`.
		/// </summary>
		Mode CurrentMode;
		Trend CurrentTrend;

		/// <summary>
		/// Builds the tablet arrangement. Phone callers must use the overload that takes a device
		/// type.
		/// </summary>
		public ElementPreview(RelativeLayout fullScreen, RelativeLayout overlays, Color textColour, Font headingFont, Font regularFont)
		{
            Init(fullScreen, overlays, textColour, headingFont, regularFont, AppGeneral.DeviceType.Tablet);
		}

        public ElementPreview(RelativeLayout fullScreen, RelativeLayout overlays, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
        {
            Init(fullScreen, overlays, textColour, headingFont, regularFont, deviceType);
        }

        /// <summary>
        /// All children must exist before `SetLabelsNormal` runs, so layout is built first.
        /// Registration with the settings controller comes after layout, so any callback finds the
        /// labels already created.
        /// </summary>
        void Init(RelativeLayout fullScreen, RelativeLayout overlays, Color textColour, Font headingFont, Font regularFont, AppGeneral.DeviceType deviceType)
        {
            BackgroundColor = AppGeneral.HomePageInfoBackground;
            TextColour = textColour;
            HeadingFont = headingFont;
            RegularFont = regularFont;
            Overlays = overlays;
            FullScreen = fullScreen;

            // Every device type other than `Tablet` gets the phone layout.
            if (deviceType == AppGeneral.DeviceType.Tablet)
            {
                InitTablet(textColour);
            }
            else
            {
                InitPhone(textColour);
            }
            
            //Start listening to events to see when we need to update
            SettingsController.Instance().RegisterClient(this);

            // Label visibility here follows `AppGeneral.Instance.Device`, not the `deviceType`
            // argument.
            SetLabelsNormal();
        }

        void InitPhone(Color textColour)
        {
            // Checks the global device and OS, independent of the argument that chose this layout.
            iPhone = AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone && Device.OS == TargetPlatform.iOS;

            // Keys use the heading typeface at 80% of the regular size. For example, a regular
            // size of 15 gives 12.
            Font KeysFont = HeadingFont.WithSize(RegularFont.FontSize * 0.8);
            // Each phone key label takes half the usable width.
            double w = AppGeneral.Instance.UsableWidth / 2;

            LargeWidget = new LargeElementWidget();
            // Square widget whose side is the panel height minus `Indent`, placed at (5,5). With a
            // height of 110 it covers x 5 to 105, leaving a 5-unit gap before `Image1`.
            Children.Add(LargeWidget, Constraint.Constant(5), Constraint.Constant(5), Constraint.RelativeToParent(parent => { return parent.Height - Indent; }), Constraint.RelativeToParent(parent => { return parent.Height - Indent; }));
            LargeWidget.Clicked += HandleClickedDetails;

            PlayButton = new SelectorButton("play.png", AppGeneral.PhoneButton, null, true);
            PlayButton.A11y = i18n.Translate("buttons.play");
            // This local shadows the field. It is copied into `this.PodcastButton` below so that
            // `SetElement` can toggle its visibility.
            SelectorButton PodcastButton = new SelectorButton("podcast.png", AppGeneral.PhoneButton, null, true);
            PodcastButton.A11y = i18n.Translate("buttons.audio");
            SelectorButton ExpandButton = new SelectorButton("expand.png", AppGeneral.PhoneButton, null, false);
            ExpandButton.A11y = i18n.Translate("buttons.detail");

            PlayButton.SetOverrideInactiveBackgroundColour(Color.Transparent);
            PlayButton.Clicked += HandlePlayClicked;

            PodcastButton.SetOverrideInactiveBackgroundColour(Color.Transparent);
            PodcastButton.Clicked += HandlePodcastClicked;
            this.PodcastButton = PodcastButton;

            ExpandButton.SetOverrideInactiveBackgroundColour(Color.Transparent);

            // The three buttons stack in a column at the right edge, starting level with the
            // widget. On iPhone they start 15 lower and sit 1 apart instead of 5.
            Children.Add(PlayButton, RelativeConstraint.layout_align_parent_right(AppGeneral.PhoneButton, 2.5), RelativeConstraint.layout_alignTop(LargeWidget, iPhone ? 15: 0), Constraint.Constant(AppGeneral.PhoneButton), null);
            Children.Add(PodcastButton, RelativeConstraint.layout_alignLeft(PlayButton), RelativeConstraint.layout_below(PlayButton, iPhone ? 1: 5), Constraint.Constant(AppGeneral.PhoneButton), null);
            Children.Add(ExpandButton, RelativeConstraint.layout_alignLeft(PlayButton), RelativeConstraint.layout_below(PodcastButton, iPhone ? 1 : 5), Constraint.Constant(AppGeneral.PhoneButton), null);
            ExpandButton.Clicked += HandleClickedDetails;

            Image1 = new Image { BackgroundColor = AppGeneral.ButtonBackgroundGrey };
            // The x position works out to exactly `parent.Height`, because `Indent` is subtracted
            // and added back. That puts the image just right of the square widget, with the same
            // size.
            Children.Add(Image1, Constraint.RelativeToParent((parent) => { return parent.Height - Indent + Indent; }), RelativeConstraint.layout_alignTop(LargeWidget), Constraint.RelativeToParent(parent => { return parent.Height - Indent; }), Constraint.RelativeToParent(parent => { return parent.Height - Indent; }));
            Image1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command((image) =>
                {
                    // Taps do nothing when the network status is false. Otherwise the image chosen
                    // by mode matches the thumbnail that `SetElement` shows on phones: the state
                    // image for Advanced and the usage image for all other modes.
                    if (AppGeneral.Instance.NetworkStatus)
                    {
                        AppGeneral.Instance.BackActionList.Clear(); //Only clears the menu if we are forcing open an image
                        if (UserSettings.Instance.AppMode == UserMode.Advanced)
                        {
                            PictureViewer.OpenPictureViewer(element.image_state_url, FullScreen, HeadingFont.FontSize, AppGeneral.ImageSize.Small);
                        }
                        else
                        {
                            PictureViewer.OpenPictureViewer(element.image_usage_url, FullScreen, HeadingFont.FontSize, AppGeneral.ImageSize.Small);
                        }
                    }
                })
            });

            Font TitleFont = HeadingFont.WithSize(HeadingFont.FontSize * 1.3);
            // Phone layout never adds `Title` as a child, but `SetElement` writes the element name
            // to it on every device, so it must be non-null.
            Title = new LabelPlus() { Text = "Title", Font = TitleFont, TextColor = textColour };

            KeyLabel4 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour };
            // The key column is built upward from `KeyLabel4`, which is anchored to the widget's
            // bottom. Every other key sits above the previous one, with offsets given as multiples
            // of the key font size.
            Children.Add(KeyLabel4,
                RelativeConstraint.layout_toRightOf(LargeWidget, Indent),
                RelativeConstraint.layout_alignBottom(LargeWidget, KeyLabel4.Font.FontSize * 2.3), Constraint.Constant(w), null);
            KeyLabel3 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour };
            Children.Add(KeyLabel3, RelativeConstraint.layout_alignLeft(KeyLabel4), RelativeConstraint.layout_above(KeyLabel4, KeyLabel3.Font.FontSize, 5), Constraint.Constant(w), null);
            KeyLabel2 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour };
            Children.Add(KeyLabel2, RelativeConstraint.layout_alignLeft(KeyLabel4), RelativeConstraint.layout_above(KeyLabel3, KeyLabel2.Font.FontSize * 2.3, 5), Constraint.Constant(w), null);
            KeyLabel1 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour };
            Children.Add(KeyLabel1, RelativeConstraint.layout_alignLeft(KeyLabel4), RelativeConstraint.layout_above(KeyLabel2, KeyLabel1.Font.FontSize, 5), Constraint.Constant(w), null);

            ValueLabel4 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour, LineBreakMode=LineBreakMode.WordWrap };
            Children.Add(ValueLabel4, RelativeConstraint.layout_toRightOf(KeyLabel4, 15), RelativeConstraint.layout_alignTop(KeyLabel4), Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                // Value width is the space from `KeyLabel4`'s right edge to two indents before the
                // panel's right edge. For example, a parent width of 375 with the key ending at
                // 302.5 leaves 52.5. The other value labels copy this width.
                return parent.Width - (sibling.X + sibling.Width) - Indent - Indent;
            }), null);
            ValueLabel1 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour, LineBreakMode = LineBreakMode.WordWrap };
            Children.Add(ValueLabel1, RelativeConstraint.layout_alignLeft(ValueLabel4), RelativeConstraint.layout_alignTop(KeyLabel1), 
                RelativeConstraint.layout_match_width(ValueLabel4), null);
            ValueLabel2 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour, LineBreakMode = LineBreakMode.WordWrap };
            Children.Add(ValueLabel2, RelativeConstraint.layout_alignLeft(ValueLabel4), RelativeConstraint.layout_alignTop(KeyLabel2), 
                RelativeConstraint.layout_match_width(ValueLabel4), null);
            ValueLabel3 = new LabelPlus() { Text = " ", Font = KeysFont, TextColor = textColour, LineBreakMode = LineBreakMode.WordWrap };
            Children.Add(ValueLabel3, RelativeConstraint.layout_alignLeft(ValueLabel4), RelativeConstraint.layout_alignTop(KeyLabel3), 
                RelativeConstraint.layout_match_width(ValueLabel4), null);
        }

        /// <summary>
        /// Arranges the title row, then four key/value rows, then a bottom strip of two thumbnails
        /// with the widget between them. The buttons go at the top right.
        /// </summary>
        void InitTablet(Color textColour)
        {
            //First line is the headline
            //Second is key & value
            //Third is images

            double w = AppGeneral.Instance.UsableWidth / 5;

            //Headline
            Font TitleFont = HeadingFont.WithSize(HeadingFont.FontSize * 2);
            // The title font is twice the heading size. The text starts blank until `SetElement`
            // writes the element name.
            Title = new LabelPlus() { Text = " ", Font = TitleFont, TextColor = textColour};
            Children.Add(Title, Constraint.Constant(Indent), Constraint.Constant(AppGeneral.TopIndent * 2 / 3), RelativeConstraint.layout_match_parent_width(Indent), null);



            //Second area
            KeyLabel1 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            // Keys hang below the title, one under another, each `HeadingVerticalSpacing` apart.
            // Each value aligns with the top of its key, two indents to its right.
            Children.Add(KeyLabel1, RelativeConstraint.layout_alignLeft(Title), RelativeConstraint.layout_below(Title, Indent), Constraint.Constant(w), null);
            KeyLabel2 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(KeyLabel2, RelativeConstraint.layout_alignLeft(KeyLabel1), RelativeConstraint.layout_below(KeyLabel1, HeadingVerticalSpacing), Constraint.Constant(w), null);
            KeyLabel3 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(KeyLabel3, RelativeConstraint.layout_alignLeft(KeyLabel1), RelativeConstraint.layout_below(KeyLabel2, HeadingVerticalSpacing), Constraint.Constant(w), null);
            KeyLabel4 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(KeyLabel4, RelativeConstraint.layout_alignLeft(KeyLabel1), RelativeConstraint.layout_below(KeyLabel3, HeadingVerticalSpacing), Constraint.Constant(w), null);

            ValueLabel1 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(ValueLabel1, RelativeConstraint.layout_toRightOf(KeyLabel1, Indent * 2), RelativeConstraint.layout_alignTop(KeyLabel1), Constraint.Constant(w), null);
            ValueLabel1DensityiPad = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            // Same position and width as `ValueLabel1`. Only one of the two is meant to be visible
            // at a time.
            Children.Add(ValueLabel1DensityiPad, RelativeConstraint.layout_toRightOf(KeyLabel1, Indent * 2), RelativeConstraint.layout_alignTop(KeyLabel1), Constraint.Constant(w), null);
            ValueLabel2 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(ValueLabel2, RelativeConstraint.layout_alignLeft(ValueLabel1), RelativeConstraint.layout_alignTop(KeyLabel2), Constraint.Constant(w), null);
            ValueLabel3 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(ValueLabel3, RelativeConstraint.layout_alignLeft(ValueLabel1), RelativeConstraint.layout_alignTop(KeyLabel3), Constraint.Constant(w), null);
            ValueLabel4 = new LabelPlus() { Text = " ", Font = RegularFont, TextColor = textColour };
            Children.Add(ValueLabel4, RelativeConstraint.layout_alignLeft(ValueLabel1), RelativeConstraint.layout_alignTop(KeyLabel4), Constraint.Constant(w), null);


            //Bottom area animation

            Image1 = new Image { BackgroundColor = AppGeneral.ButtonBackgroundGrey };
            // The bottom-left thumbnail is a square of side `CalculateImageSize`, sitting `Indent`
            // above the panel bottom. Its size depends on where `KeyLabel4` ends, so the
            // constraints are relative to that label.
            Children.Add(Image1, Constraint.Constant(Indent), Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                return parent.Height - Indent - CalculateImageSize(parent, (Label)sibling);
            }), Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                return CalculateImageSize(parent, (Label)sibling);
            }), Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                return CalculateImageSize(parent, (Label)sibling);
            }));
            // Tablet taps always open the state image from `Image1` and the usage image from
            // `Image2`, whatever the user mode. Both do nothing while the network status is false.
            Image1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command((image) =>
                {
                    if(AppGeneral.Instance.NetworkStatus)
                    {
                        AppGeneral.Instance.BackActionList.Clear(); //Only clears the menu if we are forcing open an image
                        PictureViewer.OpenPictureViewer(element.image_state_url, FullScreen, HeadingFont.FontSize, AppGeneral.ImageSize.Small);
                    }
                })
            });

            Image2 = new Image { BackgroundColor = AppGeneral.ButtonBackgroundGrey };
            // The right thumbnail mirrors `Image1`: its right edge is `Indent` from the panel's
            // right edge, and it shares `Image1`'s top and size.
            Children.Add(Image2, Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                return parent.Width - Indent - CalculateImageSize(parent, (Label)sibling);
            }), RelativeConstraint.layout_alignTop(Image1), RelativeConstraint.layout_match_width(Image1), RelativeConstraint.layout_match_height(Image1));
            Image2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command((image) =>
                {
                    if(AppGeneral.Instance.NetworkStatus)
                    {
                        AppGeneral.Instance.BackActionList.Clear(); //Only clears the menu if we are forcing open an image
                        PictureViewer.OpenPictureViewer(element.image_usage_url, FullScreen, HeadingFont.FontSize, AppGeneral.ImageSize.Small);
                    }
                })
            });

            LargeWidget = new LargeElementWidget();
            Children.Add(LargeWidget,
                         RelativeConstraint.layout_toRightOf(Image1, InterImageSpacing),
                         RelativeConstraint.layout_alignTop(Image1),
                         Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
            {
                // Fills the space between the thumbnails with `InterImageSpacing` on each side.
                // For example, a width of 1000 and an image size of 200 give x = 214 and width
                // 572, ending 4 short of `Image2` at 790. When the width term wins in
                // `CalculateImageSize`, all three pieces come out equal.
                return parent.Width - Indent - Indent - 2 * InterImageSpacing - 2 * (CalculateImageSize(parent, (Label)sibling));
            }),
                RelativeConstraint.layout_match_height(Image1));
            LargeWidget.Clicked += HandleClickedDetails;

            //Click anywhere on the larger part to open up the more info screen
            ClickButton = new SelectorButton()
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderRadius = 0,
                A11yDefault = false
            };
            // An invisible button over everything above the thumbnails, except an 80-unit strip on
            // the right where the buttons sit. Its height ends exactly at the top of the images.
            // It is added after the labels so it lies over them.
            Children.Add(ClickButton, Constraint.Constant(0),
                Constraint.Constant(0),
                         Constraint.RelativeToParent((parent) => { return parent.Width - 80; }),
                         Constraint.RelativeToView(KeyLabel4, (parent, sibling) =>
                {
                    return parent.Height - (CalculateImageSize(parent, (Label)sibling) + Indent);
                }));
            ClickButton.Clicked += HandleClickedDetails;

            SelectorButton lastButton = null;

            // The visual order from left or top is play, podcast, expand on both platforms.
            // Android lays the buttons out right to left in a row, so its list is reversed.
            string[] buttonOrder = Device.OS == TargetPlatform.Android ? new string[] { "expand", "podcast", "play" } : new string[] { "play", "podcast", "expand" };
            foreach (string button in buttonOrder) 
            {
                // Android buttons are 75% of the tablet button size.
                double buttonSize = AppGeneral.TabletButton * (Device.OS == TargetPlatform.Android ? 0.75 : 1);
                SelectorButton sb;
                if (button.Equals("play"))
                {
                    PlayButton = new SelectorButton(button + ".png", buttonSize, null, true);
                    sb = PlayButton;
                    sb.A11y = i18n.Translate("buttons.play");
                } else
                {
                    sb = new SelectorButton(button + ".png", buttonSize, null, button.Equals("podcast"));
                    sb.A11y = i18n.Translate(button.Equals("podcast") ? "buttons.audio" : "buttons.detail");
                }
                sb.SetOverrideInactiveBackgroundColour(Color.Transparent);

                // On Android the first button is set against the right edge, level with the title,
                // and each following one goes to the left of the previous one. Elsewhere they form
                // a column from y = 25 downward, spaced by `Indent`.
                if (Device.OS == TargetPlatform.Android)
                {
                    if (lastButton == null)
                    {
                        Children.Add(sb, RelativeConstraint.layout_align_parent_right(buttonSize, Indent), RelativeConstraint.layout_alignTop(Title), Constraint.Constant(buttonSize), null);
                    }
                    else
                    {
                        Children.Add(sb, RelativeConstraint.layout_toLeftOf(lastButton, buttonSize, Indent), RelativeConstraint.layout_alignTop(lastButton), Constraint.Constant(buttonSize), null);
                    }
                } else
                {
                    if (lastButton == null)
                    {
                        Children.Add(sb, RelativeConstraint.layout_align_parent_right(buttonSize, Indent), Constraint.Constant(25), Constraint.Constant(buttonSize), null);
                    }
                    else
                    {
                        Children.Add(sb, RelativeConstraint.layout_align_parent_right(buttonSize, Indent), RelativeConstraint.layout_below(lastButton, Indent), Constraint.Constant(buttonSize), null);
                    }
                }

                // Only `expand` opens the detail view. The play and podcast buttons are kept in
                // fields because `SetElement` changes their visibility.
                if (button == "expand")
                {
                    sb.Clicked += HandleClickedDetails;
                }
                else if (button.Equals("play"))
                {
                    sb.Clicked += HandlePlayClicked;
                    PlayButton = sb;
                }
                else if (button.Equals("podcast"))
                {
                    PodcastButton = sb;
                    sb.Clicked += HandlePodcastClicked;
                }
                lastButton = sb;
            }
        }

        /// <summary>
        /// Logs analytics, marks the view as not the details view, then opens the video list for
        /// the current element over the full-screen layout.
        /// </summary>
        void HandlePlayClicked(object sender, EventArgs e)
        {
            AnalyticsHelper.Instance.TrackItem("Video", AnalyticsHelper.AnalyticsType.ViewPage, true);
            AnalyticsHelper.Instance.IsDetailsView(false);
            VideoList.OpenVideoList(element, FullScreen, TextColour, HeadingFont, RegularFont);
        }

        /// <summary>
        /// Same pattern as the play handler, but it opens the podcast list, passing null as the
        /// final argument.
        /// </summary>
        void HandlePodcastClicked(object sender, EventArgs e)
        {
            AnalyticsHelper.Instance.TrackItem("Podcast", AnalyticsHelper.AnalyticsType.ViewPage, true);
            AnalyticsHelper.Instance.IsDetailsView(false);
            PodcastList.OpenPodcast(element, FullScreen, TextColour, HeadingFont, RegularFont, null);
        }

        /// <summary>
        /// Puts the shared explorer, created on first use with this preview's element and fonts,
        /// into the menu. It is first pointed at the current element by atomic number.
        /// </summary>
        void openMenu(FadeInMenu menu)
        {
            if (staticExplorer == null)
            {
                staticExplorer = new ElementExplorer(element, TextColour, HeadingFont, RegularFont);
            }

            ElementExplorer explorer = staticExplorer;
            explorer.SetElement(element.atomic_number);

            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                menu.SetContent(explorer, 1);
            }
            else
            {
                menu.SetContent(explorer, 1);
            }
        }

        /// <summary>
        /// Public entry to the detail view. The handler ignores its sender and event arguments, so
        /// nulls are passed.
        /// </summary>
        public void OpenDetailView()
        {
            HandleClickedDetails(null, null);
        }

        /// <summary>
        /// Turns off accessibility on the main tablet frame when that page exists, then shows the
        /// detail menu for the current element.
        /// </summary>
        void HandleClickedDetails(object sender, EventArgs e)
        {
            //Expand
            AnalyticsHelper.Instance.TrackItem("Detail View " + element.name, AnalyticsHelper.AnalyticsType.ViewPage);

            if (MainPageTablet.Instance() != null)
            {
                MainPageTablet.Instance().MainFrameA11yEnabled(false);
            }
            // The explorer is only ever created inside `openMenu`, which runs only on this first
            // path. Later calls can therefore rely on both statics being set; they retarget the
            // explorer and reopen the existing menu.
            if (staticMenu == null)
            {
                staticMenu = new FadeInMenu();
                openMenu(staticMenu);
                staticMenu.OpenFirstTime(FullScreen, AppGeneral.Instance.AlphaOn);
                return;
            }
            staticExplorer.SetElement(element.atomic_number);
            staticMenu.OpenAgain();
        }

        /// <summary>
        /// Repaints the current element with a forced update. It does nothing before the first
        /// `SetElement`.
        /// </summary>
        public void Refresh()
        {
            if (element != null)
            {
                SetElement(element, true);
            }
        }
        System.Threading.CancellationTokenSource cts = null;
        /// <summary>
        /// Cancels any pending delayed image refresh and drops its token source, so the next
        /// `UpdateImages` starts fresh. The work runs under the same lock that the refresh itself
        /// holds while swapping sources.
        /// </summary>
        private void CancelImageUpdate()
        {
            lock (this)
            {
                if (cts != null)
                {
                    cts.Cancel();
                }
                cts = null;
            }
        }

        /// <summary>
        /// Replaces any earlier pending refresh with a new one. `SetElement` calls this without
        /// awaiting it.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateImages()
        {
            CancelImageUpdate();
            cts = new System.Threading.CancellationTokenSource();
            //Swap out the thumbnails after a while
            await UpdateImages(cts.Token).ContinueWith((t) =>
            {
                // This continuation runs only when the refresh task faulted. It writes each inner
                // exception to the console.
                foreach (var e in t.Exception.Flatten().InnerExceptions)
                {
                    AppGeneral.ConsoleOutS("" + e);
                }
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Waits one second, then reassigns each thumbnail's own source: first null, then the
        /// original source. That makes the image control reload it. A cancellation during the delay
        /// ends the task before any source is touched.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateImages(System.Threading.CancellationToken ct) 
        { 
            AppGeneral.ConsoleOutS("Redo images?");
            if (!ct.IsCancellationRequested)
            {
                await System.Threading.Tasks.Task.Delay(1000, ct);
                if (!ct.IsCancellationRequested)
                {
                    // long running operation
                    lock (this)
                    {
                        AppGeneral.ConsoleOutS("Redoing images");
                        // On phones `Image2` is null; the check inside the loop skips it.
                        Image[] images = new Image[] { Image1, Image2 };
                        foreach (Image img in images)
                        {
                            // A phone preview has no Image2.
                            if (img == null) continue;
                            ImageSource source = img.Source;
                            img.Source = null;
                            img.Source = source;
                        }
                    }
                }
            } 
        }
            

        /// <summary>
        /// Repaints only when there is no current element, the atomic number differs, or a forced
        /// update is pending. For example, two calls with the same element do the work only once
        /// unless `forceUpdate` or `Update` sets the flag in between. The argument must not be
        /// null.
        /// </summary>
        public void SetElement(ElementSummary element, bool forceUpdate=false)
        {
            // This can only raise the pending flag, never clear it. An earlier forced request
            // survives until an update actually runs.
            if (forceUpdate)
            {
                SetElementForceUpdate = forceUpdate;
            }
            if (this.element == null || (this.element.atomic_number != element.atomic_number) || SetElementForceUpdate)
            {
                SetElementForceUpdate = false;
                Title.FormattedTextHtml = element.name;
                //Depending on the mode and whether there is a trend, set the labels
                if (CurrentMode == Mode.Normal)
                {
                    // In Normal mode with no trend field, both the labels and the values are reset
                    // here. The other branches fill only values and rely on `Update` to have
                    // already written the matching labels.
                    if (CurrentTrend == null || CurrentTrend.Field == null)
                    {
                        if (Device.OS == TargetPlatform.Android)
                        {
                            // The delayed thumbnail reload is started only on Android, and only in
                            // this branch.
                            UpdateImages();
                        }
                        SetLabelsNormal();
                        SetValuesNormal(element);
                    }
                    else
                    {
                        SetValuesTrend(CurrentTrend.Field, element);
                    }
                }
                else if (CurrentMode == Mode.Temperature)
                {
                    SetValuesTemperature(element);
                }
                else if (CurrentMode == Mode.History)
                {
                    SetValuesHistory(element);
                }

                //Set the images
                if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
                {
                    // On the first call the image sources are still null. The resulting exception,
                    // like any other failure to cancel a pending load, is swallowed so that the
                    // new sources are still assigned.
                    try
                    {
                        Image1.Source.Cancel();
                        Image2.Source.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                    Image1.Source = AppGeneral.LocalThumbImageFromURL(element.image_state_url, AppGeneral.ThumbImageSize.Medium);
                    Image2.Source = AppGeneral.LocalThumbImageFromURL(element.image_usage_url, AppGeneral.ThumbImageSize.Medium);
                }
                else
                {
                    //Phone
                    try
                    {
                        Image1.Source.Cancel();
                    }
                    catch (Exception)
                    {
                    }
                    // The phone thumbnail follows the user mode: the state image for Advanced,
                    // otherwise the usage image. This matches the phone tap handler.
                    if (UserSettings.Instance.AppMode == UserMode.Advanced)
                    {
                        Image1.Source = AppGeneral.LocalThumbImageFromURL(element.image_state_url, AppGeneral.ThumbImageSize.Medium);
                    }
                    else
                    {
                        Image1.Source = AppGeneral.LocalThumbImageFromURL(element.image_usage_url, AppGeneral.ThumbImageSize.Medium);
                    }
                }
                //Enable or disable the play button and podcast button
                PlayButton.IsVisible = element.videos.Count > 0;
                // Video visibility depends on the video count and podcast visibility on a non-null
                // audio URL. `videos` must therefore not be null.
                PodcastButton.IsVisible = element.audio_url != null;

                LargeWidget.SetElement(element);
                // Stored last, so every setter above works from the argument. The handlers see the
                // new element only from this point.
                this.element = element;
            }
        }

        /// <summary>
        /// Returns the side of a square thumbnail, limited by both the height left below the label
        /// and one third of the width net of margins.
        /// </summary>
        private double CalculateImageSize(Layout topContainer, Label bottomTitle)
        {
            // This is the vertical room between the bottom of the label and the panel bottom, less
            // `Indent` and one spacing.
            double h = topContainer.Height - (bottomTitle.Y + bottomTitle.Height) - Indent - HeadingVerticalSpacing;
            // Two `Indent`s (20) and two `InterImageSpacing`s (8) come off before dividing. For
            // example, a width of 1000 gives 324 and a height limit of 200 wins with `Math.Min`.
            double w = (topContainer.Width - 20 - 8) / 3; //8 for spacing left 
            return Math.Min(h, w);
        }

        /// <summary>
        /// The new filters, mode and trend are stored first, because the label and value setters
        /// read them. Labels are then rewritten for the new mode, and a forced `SetElement` fills
        /// in matching values.
        /// </summary>
        public void Update(Filters filters, Mode mode, Trend trend)
        {
            CurrentFilters = filters;
            CurrentMode = mode;
            CurrentTrend = trend;

            // Hiding this label here undoes any earlier density swap. `SetValuesTrend` shows it
            // again if the new trend still needs it.
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                ValueLabel1DensityiPad.IsVisible = false;
            }

            if (CurrentMode == Mode.Normal)
            {
                if (CurrentTrend == null || CurrentTrend.Field == null)
                {
                    SetLabelsNormal();
                }
                else
                {
                    SetLabelsTrend(CurrentTrend.Field);
                }
            }
            else if (CurrentMode == Mode.Temperature)
            {
                SetLabelsTemperature();
            }
            else if (CurrentMode == Mode.History)
            {
                SetLabelsHistory();
            }

            // Forces a repaint even when the element is unchanged, because the labels were just
            // replaced.
            SetElementForceUpdate = true;
            SetElement(element);
        }

        /// <summary>
        /// Resets the panel to the default fact layout. Tablets get four key/value rows chosen by
        /// user mode; phones hide all eight labels and show only the thumbnail.
        /// </summary>
        void SetLabelsNormal()
        {
            bool iPad = AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet;

            // Restores the phone thumbnail, which the trend, temperature and history layouts hide.
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                Image1.IsVisible = true;
            }

            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                if(UserSettings.Instance.AppMode == UserMode.Advanced)
                {
                    KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.isotopes");
                    KeyLabel2.FormattedTextHtml = i18n.Translate("factbox.electron");
                    KeyLabel3.FormattedTextHtml = i18n.Translate("preview.density");
                    KeyLabel4.FormattedTextHtml = i18n.Translate("preview.ionisation_energy");
                }
                else if(UserSettings.Instance.AppMode == UserMode.Intermediate)
                {
                    // The state key includes the room temperature in the user's unit, formatted
                    // with no decimals. For example, a converted 25.0 shows as 25 followed by the
                    // temperature symbol.
                    KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.state") + " " + UserSettings.Instance.KelvinToCurrentMode(UserSettings.Instance.RoomTemp).ToString("F0") + UserSettings.Instance.TempSymbol;
                    KeyLabel2.FormattedTextHtml = i18n.Translate("factbox.melt");
                    KeyLabel3.FormattedTextHtml = i18n.Translate("factbox.boil");
                    KeyLabel4.FormattedTextHtml = i18n.Translate("preview.density");
                }
                else
                {
                    KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.state") + " " + UserSettings.Instance.KelvinToCurrentMode(UserSettings.Instance.RoomTemp).ToString("F0") + UserSettings.Instance.TempSymbol;
                    KeyLabel2.FormattedTextHtml= i18n.Translate("factbox.melt");
                    KeyLabel3.FormattedTextHtml = i18n.Translate("factbox.boil");
                    KeyLabel4.FormattedTextHtml = i18n.Translate("preview.discoveryDate");
                }
            }

            // Every label is visible on tablets and hidden on phones.
            KeyLabel1.IsVisible = iPad;
            KeyLabel2.IsVisible = iPad;
            KeyLabel3.IsVisible = iPad;
            KeyLabel4.IsVisible = iPad;

            ValueLabel1.IsVisible = iPad;
            ValueLabel2.IsVisible = iPad;
            ValueLabel3.IsVisible = iPad;
            ValueLabel4.IsVisible = iPad;

        }

        /// <summary>
        /// Joins a value and its unit with a space, which leaves a trailing space when there are no
        /// units. A null, empty or whitespace-only value becomes the translated unknown text, and
        /// its units are dropped.
        /// </summary>
        string Data(string value, string units="")
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value + " " + units;
            }
            else
            {
                return i18n.Translate("general.unknown");
            }
            
        }

        /// <summary>
        /// Only tablets show values in Normal mode. Each value slot lines up with the key written
        /// for the same user mode in `SetLabelsNormal`.
        /// </summary>
        void SetValuesNormal(ElementSummary element)
        {
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                // Advanced fills isotopes, electron configuration, density and first ionisation
                // energy. Density and ionisation energy carry translated units.
                if (UserSettings.Instance.AppMode == UserMode.Advanced)
                {
                    ValueLabel1.FormattedTextHtml = Data(element.key_isotopes);
                    ValueLabel2.FormattedTextHtml = Data(element.electron_config);
                    ValueLabel3.FormattedTextHtml = Data(element.density_density_pres, i18n.Translate("general.gcm"));
                    ValueLabel3.HeightRequest = 32.0; //Tmp length fix
                    ValueLabel4.FormattedTextHtml = Data(element.ionisation_energy_1_pres, i18n.Translate("general.kjm"));
                }
                else if (UserSettings.Instance.AppMode == UserMode.Intermediate)
                {
                    ValueLabel1.FormattedTextHtml = Data(element.room_state);
                    ValueLabel2.FormattedTextHtml = element.Melting(UserSettings.Instance.TempMode);
                    ValueLabel3.FormattedTextHtml = element.Boiling(UserSettings.Instance.TempMode);
                    ValueLabel4.FormattedTextHtml = Data(element.density_density_pres, i18n.Translate("general.gcm"));
                    ValueLabel4.HeightRequest = 32.0; //Tmp length fix
                }
                else
                {
                    ValueLabel1.FormattedTextHtml = Data(element.room_state);
                    ValueLabel2.FormattedTextHtml = element.Melting(UserSettings.Instance.TempMode);
                    ValueLabel3.FormattedTextHtml = element.Boiling(UserSettings.Instance.TempMode);
                    ValueLabel4.FormattedTextHtml = element.DiscoveryDate;
                }
            }
        }

        /// <summary>
        /// Writes the trend name as the heading in `KeyLabel1`; a trend it does not recognise
        /// leaves the previous text. Tablets show the value in `ValueLabel1`; phones show it in
        /// `KeyLabel2` under the heading, with the thumbnail hidden.
        /// </summary>
        void SetLabelsTrend(string trend)
        {
            if(AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                Image1.IsVisible = false;
            }

            if (trend.Equals("density_density"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("preview.density");
            }
            else if (trend.Equals("radius_non_bonded"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("preview.atomic_radius");
            }
            else if (trend.Equals("electronegativity"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("preview.electronegativity");
            } 
            else if (trend.StartsWith("melting_"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.melt");
            }
            else if (trend.StartsWith("boiling_"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.boil");
            }
            else if (trend.Equals("ionisation_energy_1"))
            {
                if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
                {
                    KeyLabel1.FormattedTextHtml = i18n.Translate("preview.ionisation_energy");
                }
                else
                {
                    KeyLabel1.FormattedTextHtml = i18n.Translate("preview.ionisation_energy_phone");
                }
            }
            else if (trend.Equals("supply_data_scarcity"))
            {
                KeyLabel1.FormattedTextHtml = i18n.Translate("preview.supply_risk");
            }

            KeyLabel1.IsVisible = true;
            // On phones `KeyLabel2` holds the trend value, so it is visible only there.
            KeyLabel2.IsVisible = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone); ;
            KeyLabel3.IsVisible = false;
            KeyLabel4.IsVisible = false;
            ValueLabel1.IsVisible = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet);
            ValueLabel2.IsVisible = false;
            ValueLabel3.IsVisible = false;
            ValueLabel4.IsVisible = false;
        }

        /// <summary>
        /// Maps the same trend names as `SetLabelsTrend` to a display unit. Temperature trends use
        /// the current temperature symbol, and supply risk or any unknown trend gets an empty
        /// string.
        /// </summary>
        string GetTrendUnits(string trend)
        {
            string units = "";

            if (trend.Equals("density_density"))
            {
                units = i18n.Translate("general.gcm");
            }
            else if (trend.Equals("radius_non_bonded"))
            {
                units = i18n.Translate("general.angstrom");
            }
            else if (trend.Equals("electronegativity"))
            {
                units = i18n.Translate("general.pauling");
            }
            else if (trend.StartsWith("melting_"))
            {
                units = UserSettings.Instance.TempSymbol;
            }
            else if (trend.StartsWith("boiling_"))
            {
                units = UserSettings.Instance.TempSymbol;
            }
            else if (trend.Equals("ionisation_energy_1"))
            {
                units = i18n.Translate("general.kjm");
            }
            else if (trend.Equals("supply_data_scarcity"))
            {
                units = "";
            }

            return units;

        }

        /// <summary>
        /// Turns the trend field into the name of an element property and writes its value to the
        /// label chosen for this device.
        /// </summary>
        void SetValuesTrend(string trend, ElementSummary element)
        {
            string units = GetTrendUnits(trend);
            bool noSpace = false;

            // Melting and boiling trends become names tied to the current temperature mode, for
            // example `melting_c_pres` for Celsius. Kelvin is the fallback for any other mode.
            if (trend.StartsWith("melting_"))
            {
                if (UserSettings.Instance.TempMode == TemperatureMode.C)
                {
                    trend = "melting_c_pres";
                }
                else if (UserSettings.Instance.TempMode == TemperatureMode.F)
                {
                    trend = "melting_f_pres";
                }
                else
                {
                    trend = "melting_k_pres";
                }
                noSpace = true;
            }
            else if (trend.StartsWith("boiling_"))
            {
                if (UserSettings.Instance.TempMode == TemperatureMode.C)
                {
                    trend = "boiling_c_pres";
                }
                else if (UserSettings.Instance.TempMode == TemperatureMode.F)
                {
                    trend = "boiling_f_pres";
                }
                else
                {
                    trend = "boiling_k_pres";
                }
                noSpace = true;
            }
            else
            {
                // Other trends use their presentation property, for example `density_density`
                // becomes `density_density_pres`.
                trend += "_pres";
            }

            // Tablets write into `ValueLabel1` and phones into `KeyLabel2`, matching the
            // visibility set by `SetLabelsTrend`.
            LabelPlus l = AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet ? ValueLabel1 : KeyLabel2;
            // On an iOS tablet with the density trend, the value goes to the dedicated density
            // label with a fixed height, and `ValueLabel1` is hidden.
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet && (Device.OS == TargetPlatform.iOS) && trend.Equals("density_density_pres"))
            {
                l = ValueLabel1DensityiPad;
                l.IsVisible = true;
                ValueLabel1DensityiPad.HeightRequest = 32.0;
                ValueLabel1.IsVisible = false;
            }
            // Temperature trends return here using the element's own formatting, with the
            // translated unknown text as fallback. They never reach the reflection lookup.
            if (trend.StartsWith("melting"))
            {
                l.FormattedTextHtml = element.Melting(UserSettings.Instance.TempMode, i18n.Translate("general.unknown"));
                return;
            }
            if (trend.StartsWith("boiling"))
            {
                l.FormattedTextHtml = element.Boiling(UserSettings.Instance.TempMode, i18n.Translate("general.unknown"));
                return;
            }
            // Looks up a runtime property with exactly this name on the element's actual type. If
            // there is no such property, the label is left unchanged.
            PropertyInfo p = element.GetType().GetRuntimeProperty(trend);
            if (p != null)
            {
                object value = p.GetValue(element);
                // Non-null values are turned into text by string concatenation. For example, a
                // value of 7.87 becomes 7.87, a space and the translated unit; a null value shows
                // the unknown text.
                if (value != null)
                {
                    l.FormattedTextHtml = value + (noSpace ? "" : " ") + units;
                }
                else
                {
                    l.FormattedTextHtml = i18n.Translate("general.unknown");
                }
            }
        }

        /// <summary>
        /// Tablets use two key/value rows, melting and boiling. Phones use only the key column as
        /// heading/value pairs: headings in keys 1 and 3, and values written to keys 2 and 4 by
        /// `SetValuesTemperature`.
        /// </summary>
        void SetLabelsTemperature()
        {
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                Image1.IsVisible = false;
            }
            KeyLabel1.FormattedTextHtml = i18n.Translate("factbox.melt");

            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                KeyLabel2.FormattedTextHtml= i18n.Translate("factbox.boil");
                KeyLabel1.IsVisible = true;
                KeyLabel2.IsVisible = true;
                KeyLabel3.IsVisible = false;
                KeyLabel4.IsVisible = false;
                ValueLabel1.IsVisible = true;
                ValueLabel2.IsVisible = true;
                ValueLabel3.IsVisible = false;
                ValueLabel4.IsVisible = false;
            }
            else
            {
                KeyLabel3.FormattedTextHtml = i18n.Translate("factbox.boil");
                KeyLabel1.IsVisible = true;
                KeyLabel2.IsVisible = true;
                KeyLabel3.IsVisible = true;
                KeyLabel4.IsVisible = true;
                ValueLabel1.IsVisible = false;
                ValueLabel2.IsVisible = false;
                ValueLabel3.IsVisible = false;
                ValueLabel4.IsVisible = false;
            }
        }

        /// <summary>
        /// Values go to the slots that `SetLabelsTemperature` made visible for this device.
        /// </summary>
        void SetValuesTemperature(ElementSummary element)
        {
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                ValueLabel1.FormattedTextHtml = element.Melting(UserSettings.Instance.TempMode);
                ValueLabel2.FormattedTextHtml = element.Boiling(UserSettings.Instance.TempMode);
            }
            else
            {
                KeyLabel2.FormattedTextHtml = element.Melting(UserSettings.Instance.TempMode);
                KeyLabel4.FormattedTextHtml = element.Boiling(UserSettings.Instance.TempMode);
            }
        }

        /// <summary>
        /// One heading for the discovery date. As with trends, tablets show the value in
        /// `ValueLabel1` and phones in `KeyLabel2`.
        /// </summary>
        void SetLabelsHistory()
        {
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone)
            {
                Image1.IsVisible = false;
            }
            KeyLabel1.FormattedTextHtml = i18n.Translate("preview.discoveryDate");
            KeyLabel1.IsVisible = true;
            KeyLabel2.IsVisible = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Phone);
            KeyLabel3.IsVisible = false;
            KeyLabel4.IsVisible = false;
            ValueLabel1.IsVisible = (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet);
            ValueLabel2.IsVisible = false;
            ValueLabel3.IsVisible = false;
            ValueLabel4.IsVisible = false;
        }

        void SetValuesHistory(ElementSummary element)
        {
            if (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet)
            {
                // Tablets show the discoverer along with the date, followed by two HTML line
                // breaks. The label is given a fixed 140-unit height.
                ValueLabel1.FormattedTextHtml = element.DiscovererAndDiscoveryDate + "<br><br>";
                ValueLabel1.HeightRequest = 140;
            }
            else
            {
                // Phones show only the date, placed in the key column under the heading.
                KeyLabel2.FormattedTextHtml = element.DiscoveryDate;
            }
        }
    }
}
