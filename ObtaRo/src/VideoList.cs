/*
 * Shows a full-size video page for one element inside a given layout and removes it on close or
 * back. OpenVideoList may first show a network warning and opens the page only once that warning
 * is accepted. The opener adds the page to the target, shows the target and hides it again when
 * Closed fires. The page lists a close button, a header, scrolling video views and an attribution
 * link.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GC_XamarinLib;



namespace ObtaRo
{
	public class VideoList :RelativeLayout
	{
		public static void OpenVideoList(ElementSummary element, RelativeLayout target, Color textColour, Font headingFont, Font regularFont)
		{
			if (!UserSettings.Instance.NetworkWarningShown)
			{
				// If the warning is closed without approval, the list never opens.
				NetworkWarning.Open(i18n.Translate("warn.video"), target, headingFont.FontSize).Closed += delegate(bool ok)
				{
					if (ok) _OpenVideoList(element, target, textColour, headingFont, regularFont);
				};
			}
			else
			{
				_OpenVideoList(element, target, textColour, headingFont, regularFont);
			}
		}
		private static void _OpenVideoList(ElementSummary element, RelativeLayout target, Color textColour, Font headingFont, Font regularFont)
		{
			VideoList videoList = new VideoList(element, textColour, headingFont, regularFont);
			target.Children.Add(videoList, Constraint.Constant(0), Constraint.Constant(0),
				RelativeConstraint.layout_match_parent_width(),
				RelativeConstraint.layout_match_parent_height());
			target.IsVisible = true;
			target.ForceLayout();


			videoList.Closed += delegate
			{
				target.IsVisible = false;
				GC.Collect();
			};
		}
		public event SlideInMenu.ClosedHandler Closed;
		public VideoList(ElementSummary element, Color textColour, Font headingFont, Font regularFont)
		{
			// Sizes follow the heading font: at font size 20, buttonSize is 28, the close button
			// is a 36.4 square and the header text uses size 28.
			double buttonSize = headingFont.FontSize * 1.4;


			BackgroundColor = AppGeneral.HomeBackgroundGrey;

			SelectorButton closeButton = new SelectorButton("crossWithDropShadow", buttonSize, null, false);
			closeButton.A11y = i18n.Translate("buttons.cross");
			closeButton.BackgroundColor = Color.Transparent;
			Children.Add(closeButton,
				RelativeConstraint.layout_align_parent_right(buttonSize * 1.3, 20),
				Constraint.Constant(20),
				Constraint.Constant(buttonSize * 1.3),
				Constraint.Constant(buttonSize * 1.3));
			// onBackPressed is called directly here, so its BackActionList entry is removed by
			// hand.
			closeButton.Clicked += delegate
			{
				onBackPressed();
				AppGeneral.Instance.BackActionList.Remove(onBackPressed);
			};

			LabelPlus headerLabel = new LabelPlus()
			{
				Text = i18n.Translate("video.video") + ": " + element.name,
				TextColor = textColour,
				FontFamily = headingFont.FontFamily,
				FontSize = buttonSize
			};
			Children.Add(headerLabel,
				Constraint.Constant(10),
				Constraint.Constant(AppGeneral.TopIndent));

			ScrollViewPlus scrollView = new ScrollViewPlus();
			Children.Add(scrollView,
				Constraint.Constant(10),
				RelativeConstraint.layout_below(headerLabel, AppGeneral.TopIndent),
				RelativeConstraint.layout_match_parent_width(20),
				Constraint.RelativeToView(headerLabel, delegate(RelativeLayout parent, View sibling)
					{
						// The scroll view takes the height left below the header.
						return (parent.Height - (sibling.Y + sibling.Height));
					})
			);

			RelativeLayout content = new RelativeLayout();
			scrollView.Content = content;

			View lastChild = null;
			foreach (String source in element.videos)
			{
				// The ID is the text after the last slash, so a/b/xyz gives xyz; a source with no
				// slash is used whole, since LastIndexOf returns -1.
				string id = source.Substring(source.LastIndexOf("/") + 1);
				Video video = new Video(source, id);
				// The first video sits at the top and each later one below the previous with a
				// TopIndent gap. With content 800 wide, a video is 680 by 408 on a tablet and 600
				// by 360 elsewhere.
				content.Children.Add(video,
					Constraint.Constant(10),
					lastChild == null ? Constraint.Constant(0) : RelativeConstraint.layout_below(lastChild, AppGeneral.TopIndent),
					Constraint.RelativeToParent(delegate(RelativeLayout parent)
						{
							return parent.Width * (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet ? 0.85 : 0.75);
						}),
					Constraint.RelativeToParent(delegate(RelativeLayout parent)
						{
							return parent.Width * (AppGeneral.Instance.Device == AppGeneral.DeviceType.Tablet ? 0.85 : 0.75) * 0.6;
						})
				);
				lastChild = video;
			}

			LabelPlus periodicVideosLink = new LabelPlus()
			{
				Text = " ",
				Font = regularFont,
				TextColor = textColour,
			};
			periodicVideosLink.FormattedTextHtml = "<b>Periodic Table of Videos</b> is created by Brady Haran with chemists at The University of Nottingham.";
			// Characters 0 to 24 cover the bold title, which is 24 characters long.
			periodicVideosLink.AddLink(0, 24, LabelPlus.UnderlineStyle.Solid, Color.White, delegate
				{
					Device.OpenUri(new Uri("http://www.periodicvideos.com/"));
				}, "id");
			// With no videos, the link goes at the top of the content.
			if (lastChild != null)
			{
				content.Children.Add(periodicVideosLink,
					Constraint.Constant(0),
					RelativeConstraint.layout_below(lastChild, AppGeneral.TopIndent),
					RelativeConstraint.layout_match_parent_width());
			}
			else
			{
				content.Children.Add(periodicVideosLink,
					Constraint.Constant(0),
					Constraint.Constant(0),
					RelativeConstraint.layout_match_parent_width());
			}

			RelativeLayout spacer = new RelativeLayout();
			// The spacer sits three TopIndents below the link, leaving room past the end of the
			// scrolling content.
			content.Children.Add(spacer,
			 	null,
				RelativeConstraint.layout_below(periodicVideosLink, 3 * AppGeneral.TopIndent));

			// Registered on every construction; the back press that runs it removes it from
			// BackActionList, and so does the close button.
			AppGeneral.Instance.BackActionList.Add(onBackPressed);
		}
		void onBackPressed()
		{
			// Closed fires before the page is detached, so the opener hides the target first.
			if (Closed != null) Closed();
			if (Parent != null) ((RelativeLayout)Parent).Children.Remove(this);

			// Leaving the list is reported to analytics as a view of the main page.
			AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
			AnalyticsHelper.Instance.IsDetailsView(false);
		}


	}
}
