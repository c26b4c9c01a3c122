/*
 * Shows an element's podcast in a panel laid over a target RelativeLayout, and takes it down again
 * through either its close button or the app's back action list. OpenPodcast builds the panel,
 * stretches it over the target and makes the target visible. The constructor registers
 * onBackPressed in AppGeneral.Instance.BackActionList. Closing stops the player and raises Closed,
 * which lets OpenPodcast hide the target and clear the explorer's SupressBack. It then removes the
 * panel from its parent and tracks the main page as the viewed page again.
 */
using System;
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	/// <summary>
	/// Full-size panel that plays an element's podcast (audio_url) in a Podcast view, opened the
	/// way VideoList opens the videos.
	/// </summary>
	public class PodcastList : RelativeLayout
	{
		public static void OpenPodcast(ElementSummary element, RelativeLayout target, Color textColour, Font headingFont, Font regularFont, ElementExplorer explorer)
		{
			PodcastList podcastList = new PodcastList(element, textColour, headingFont);
			target.Children.Add(podcastList, Constraint.Constant(0), Constraint.Constant(0),
				RelativeConstraint.layout_match_parent_width(),
				RelativeConstraint.layout_match_parent_height());
			target.IsVisible = true;
			target.ForceLayout();

			// The handler is attached only after the constructor has run, so it covers closes that
			// happen later. It hides the target and, when an explorer was given, turns its back
			// handling back on.
			podcastList.Closed += delegate
			{
				target.IsVisible = false;
				if (explorer != null) explorer.SupressBack = false;
			};
		}

		public event SlideInMenu.ClosedHandler Closed;
		private Podcast podcast;

		public PodcastList(ElementSummary element, Color textColour, Font headingFont)
		{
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
			// The button runs the same close path as a back press, then takes the entry added in
			// the constructor out of BackActionList.
			closeButton.Clicked += delegate
			{
				onBackPressed();
				AppGeneral.Instance.BackActionList.Remove(onBackPressed);
			};

			LabelPlus headerLabel = new LabelPlus()
			{
				Text = i18n.Translate("buttons.audio") + ": " + element.name,
				TextColor = textColour,
				FontFamily = headingFont.FontFamily,
				FontSize = buttonSize
			};
			Children.Add(headerLabel,
				Constraint.Constant(10),
				Constraint.Constant(AppGeneral.TopIndent));

			podcast = new Podcast(element.audio_url);
			Children.Add(podcast,
				Constraint.Constant(10),
				RelativeConstraint.layout_below(headerLabel, AppGeneral.TopIndent),
				RelativeConstraint.layout_match_parent_width(20),
				Constraint.Constant(buttonSize * 2));

			AppGeneral.Instance.BackActionList.Add(onBackPressed);
		}

		void onBackPressed()
		{
			// Stops the player before the view goes.
			podcast.onCancel();
			if (Closed != null) Closed();
			// The cast holds for panels added by OpenPodcast, which puts them in a RelativeLayout.
			if (Parent != null) ((RelativeLayout)Parent).Children.Remove(this);

			AnalyticsHelper.Instance.TrackItem(AnalyticsHelper.Instance.MainPageName(), AnalyticsHelper.AnalyticsType.ViewPage);
			AnalyticsHelper.Instance.IsDetailsView(false);
		}
	}
}
