/*
 * Shows a search box over a list of matching elements and raises ElementSelected when a row is
 * tapped. Android gets a Xamarin.Forms Entry and other platforms get an iOSEntry, and each method
 * checks which one exists. Every text change rebuilds the shared Results list by a
 * case-insensitive prefix match on each element's name or symbol, then rebinds the list. The
 * constructor also registers a back action that closes the enclosing SlideInMenu.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GC_XamarinLib;

namespace ObtaRo
{
	public class SearchMenu : RelativeLayout
	{
		private const double HorizontalIndent	= 10;
		private const double VerticalPadding	=  5;

		/// <summary>
		/// The ListView's ItemsSource points at this list, and HandleSearchButtonPressed clears and
		/// refills it in place.
		/// </summary>
		private List<ElementSummary> Results = new List<ElementSummary>();

		/// <summary>
		/// Only one of Search and SearchIOS is created, chosen by platform, so `Search != null`
		/// means Android throughout this class.
		/// </summary>
		private Entry Search;
		private iOSEntry SearchIOS;
		private ListView ResultsListView;

		public event System.Action<ElementSummary> ElementSelected;

		public SearchMenu(Color textColour, Font headingFont, Font regularFont)
		{
			if(Device.OS == TargetPlatform.Android)
			{
				// on Android have a "native" entry and button
				Search					= new Xamarin.Forms.Entry();
				Search.BackgroundColor	= AppGeneral.White;
				Search.Placeholder		= i18n.Translate("menus.search.enterQuery");
			}
			else
			{
				SearchIOS = new iOSEntry();
				SearchIOS.Placeholder = i18n.Translate("menus.search.enterQuery");
			}

			Children.Add(Search != null ? (View)Search : SearchIOS, Constraint.Constant(HorizontalIndent), Constraint.Constant(AppGeneral.TopIndent), RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2), null);

			Font resultsFont			= regularFont.WithSize(regularFont.FontSize * 2);
			// The cast truncates: a regular size of 14 gives a results size of 28 and a row height
			// of 38.
			int rowHeight				= (int)(resultsFont.FontSize + HorizontalIndent);

			ResultsListView = new ListView()
			{
				ItemsSource			= Results,
				ItemTemplate		= new DataTemplate(() =>
				{
					LabelPlus symbolLabel = new LabelPlus()
					{
						A11yDefault	= false,
						Font		= resultsFont.WithAttributes(FontAttributes.Bold),
						TextColor	= textColour,
						WidthRequest= regularFont.FontSize * 5,
						HeightRequest= rowHeight,
						YAlign		= TextAlignment.Center
					};

					// The binding paths are plain strings, so they must match the member names on
					// ElementSummary exactly.
					symbolLabel.SetBinding(LabelPlus.TextProperty, "symbol");

					LabelPlus nameLabel = new LabelPlus()
					{
						Font		= resultsFont,
						TextColor	= textColour,
						HeightRequest= rowHeight,
						YAlign		= TextAlignment.Center
					};

					nameLabel.SetBinding(LabelPlus.TextProperty, "name");

					return new ViewCell()
					{
						View = new StackLayout()
						{
							Padding				= new Thickness(HorizontalIndent * 2, 0),
							Orientation			= StackOrientation.Horizontal,
							Spacing				= VerticalPadding,
							Children			= { symbolLabel, nameLabel}
						}
					};
				}),
				RowHeight			= rowHeight,
				BackgroundColor		= Color.Transparent
			};

			// The height is the parent height minus the entry's bottom edge, so the list fills the
			// rest of the panel: parent 600, entry at Y 20 with height 40 gives 540.
			Children.Add(ResultsListView, Constraint.Constant(HorizontalIndent), RelativeConstraint.layout_below(Search == null ? SearchIOS : (View)Search, VerticalPadding), RelativeConstraint.layout_match_parent_width(HorizontalIndent * 2), Constraint.RelativeToView(Search == null ? (View)SearchIOS : Search, (parent, sibling) => parent.Height - (sibling.Y + sibling.Height)));

			if(Search != null)
			{
				Search.TextChanged += HandleTextChanged;
			}
			else
			{
				SearchIOS.TextChanged += HandleTextChanged;
			}

			ResultsListView.ItemSelected += HandleItemSelected;

			AnalyticsHelper.Instance.TrackItem("Search", AnalyticsHelper.AnalyticsType.ViewPage);

			AppGeneral.Instance.BackActionList.Add(onBackPressed);
		}

		private void HandleItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Without a subscriber the event is null, so the tap is ignored; a null SelectedItem
			// casts to null and reaches handlers as null.
			if(ElementSelected != null)
			{
				ElementSelected((ElementSummary)e.SelectedItem);
			}
		}

		private void HandleTextChanged(object sender, TextChangedEventArgs e)
		{
			// Every keystroke runs a full search over all element summaries.
			HandleSearchButtonPressed(sender, e);
		}

		private void HandleSearchButtonPressed(object sender, EventArgs e)
		{
			string queryString = Search != null ? Search.Text.ToLower() : SearchIOS.Text.ToLower();

			Results.Clear();

			// An empty query leaves Results empty, so the list is cleared; a query of only spaces
			// passes this test and trims to empty, which every name starts with, so all elements
			// are listed.
			if(queryString.Length > 0)
			{
				foreach(ElementSummary eSummary in AppGeneral.ElementSummaries.Values)
				{
					bool matched = false;
					// The name is tested first and the symbol only if the name failed, so each
					// element is added at most once: "he" matches the name Helium, "fe" matches
					// the symbol Fe.
					if(!matched && eSummary.name.ToLower().StartsWith(queryString.Trim()))
					{
						matched = true;
					}

					if(!matched && eSummary.symbol.ToLower().StartsWith(queryString.Trim()))
					{
						matched = true;
					}

					if(matched)
					{
						Results.Add(eSummary);
					}
				}
			}

			// A plain List raises no change notifications, so the source is detached and
			// reattached to make the ListView read the new contents.
			ResultsListView.ItemsSource = null;
			ResultsListView.ItemsSource = Results;
		}

		public void ObtainFocus()
		{
			if(Search != null)
			{
				Search.Focus();
			}
			else
			{
				SearchIOS.FocusEntry();
			}
		}

		/// <summary>
		/// Runs from AppGeneral's back action list; it does nothing unless the panel sits directly
		/// in a SlideInMenu, which it closes before turning tablet main-frame accessibility back
		/// on.
		/// </summary>
		private void onBackPressed()
		{
			SlideInMenu parent = Parent as SlideInMenu;

			if(parent != null)
			{
				parent.Close();
				GC.Collect();

				if(MainPageTablet.Instance() != null)
				{
					MainPageTablet.Instance().MainFrameA11yEnabled(true);
				}
			}
		}
	}
}
