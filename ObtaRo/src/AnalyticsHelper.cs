using System;
using Xamarin;
using Xamarin.Forms;

namespace ObtaRo
{
	/// <summary>
	/// Class for Tracking all items within the app.
	/// All logging of information should be done through this class in order to keep it all centrlaised
	/// 
	/// </summary>	
	public class AnalyticsHelper 
	{
		private bool mIsDebug;
		private string mMainPageName;
		private bool isDetailsView;
		private string mCurrentElementSelected;
		
		/// <summary>
		/// Enum of Analytics types. - This allows expansion of analytics logging
		/// </summary>
		public enum AnalyticsType
		{
			ViewPage, 
			Event, 
		};

		/// <summary>
		/// The single instance is made by a static initializer. Its page, detail and element state
		/// is shared by every caller.
		/// </summary>
		public static AnalyticsHelper Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Stops analytics from being sent
		/// </summary>
		public bool IsDebug
		{
			get { return mIsDebug; }
		}
		
		private AnalyticsHelper ()
		{
			// Private constructor => Singleton
		}
		/// <summary>
		/// Sets the name for the main analytics page
		/// </summary>
		public void MainPageName(string pageName)
		{
			mMainPageName = pageName;
		}

		public string MainPageName()
		{
			return mMainPageName;
		}

		public void IsDetailsView(bool detailView)
		{
			isDetailsView = detailView;
		}

		public bool IsDetailsView()
		{
			return isDetailsView;
		}

		public void CurrentElementSelected(string elementName)
		{
			mCurrentElementSelected = elementName;
		}

		public string CurrentElementSelected()
		{
			return mCurrentElementSelected;
		}

		/// <summary>
		/// Tracks an item of data to Google Analytics
		/// </summary>
		/// <param name="message">Message to track - uses the main pagename</param>		
		public void TrackItem(string message, AnalyticsHelper.AnalyticsType type)
		{
			// These overloads use the stored main page name, isDetail false and an empty prefix
			// unless given.
			TrackItem(mMainPageName, message, type, false, "");
		}

		public void TrackItem(string message, AnalyticsHelper.AnalyticsType type, bool isDetail)
		{
			TrackItem(mMainPageName, message, type, isDetail, "");
		}

		public void TrackItem(string message, AnalyticsHelper.AnalyticsType type, bool isDetail, string prefix)
		{
			TrackItem(mMainPageName, message, type, isDetail, prefix);
		}
		
		public void TrackItem(string pageName, string message, AnalyticsHelper.AnalyticsType type)
		{
			TrackItem(pageName, message, type, false, "");
		}

		/// <summary>
		/// Tracks an item of data to Google Analytics
		/// </summary>
		/// <param name="pageName">Page name.</param>		
		/// <param name="message">Message to track</param>
		/// <param name="type">What to track as</param>
		public void TrackItem(string pageName, string message, AnalyticsHelper.AnalyticsType type, bool isDetail, string prefix)
		{
			// Nothing is sent unless the user has enabled usage tracking.
			if (!UserSettings.Instance.UsageTrackingEnabled)  { return; }

			// While the detail-view flag is set, every message becomes "Detail View", for pages
			// and events alike.
			if (isDetailsView)
			{
                message = "Detail View";
			}


			switch (type) {

				case AnalyticsHelper.AnalyticsType.ViewPage:
					TrackAppPage(message, isDetail);
					break;
				case AnalyticsHelper.AnalyticsType.Event:
					TrackAppEvent(pageName, message, isDetail, prefix);
					break;
			}
		}

		/// <summary>
		/// Tracks an app page view - if not debug
		/// </summary>
		/// <param name="trackPage">Track page.</param>
		void TrackAppPage(string trackPage, bool withElementName)
		{
			// A page name always gets a trailing space. With the element name, "Table" and "Iron"
			// give "Table Iron"; without it the result is "Table ".
			string suffix = " ";

			if (withElementName)
			{
				suffix += mCurrentElementSelected;
			}
			
			if (!mIsDebug) 
				GASConnect.Track_App_Page(trackPage + suffix);
		}

		/// <summary>
		/// Tracks an app event - if not debug
		/// </summary>
		/// <param name="pageName">Page name.</param>
		/// <param name="eventToTrack">Event to track.</param>
		/// <param name="isDetail">If set to <c>true</c> is detail.</param>
		/// <param name="prefix">Prefix.</param>
		void TrackAppEvent(string pageName, string eventToTrack, bool isDetail, string prefix)
		{
			string eventCategory = pageName;
			
			if (isDetail)
			{
				// For detail events pageName is ignored. Prefix "Facts" and element "Iron" give
				// the category "Facts (Iron)".
				eventCategory = prefix + " (" + mCurrentElementSelected + ")";
			}
			
			if (!mIsDebug)
				GASConnect.Track_App_Event(eventCategory, eventToTrack);
		}


		//SINGLETON

		private static AnalyticsHelper _instance = new AnalyticsHelper();
	}
}
