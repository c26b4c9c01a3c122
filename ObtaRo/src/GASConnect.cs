/*
 * Forwards page views, events and exceptions to the IGAService implementation that Xamarin.Forms
 * DependencyService supplies, looking it up again on every call. The methods are static and keep
 * no state, so instances carry nothing.
 */
using Xamarin.Forms;

namespace ObtaRo
{
	public class GASConnect
	{
		public static void Track_App_Page(string PageNameToTrack)
		{
			var serviceProvider = DependencyService.Get<IGAService> ();
			serviceProvider.Track_App_Page(PageNameToTrack);

		}

		public static void Track_App_Event(string GAEventCategory, string EventToTrack)
		{
			var serviceProvider = DependencyService.Get<IGAService> ();
			serviceProvider.Track_App_Event(GAEventCategory, EventToTrack);
		}

		public static void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException)
		{
			var serviceProvider = DependencyService.Get<IGAService>();
			serviceProvider.Track_App_Exception(ExceptionMessageToTrack, isFatalException);
		}

		public GASConnect()
		{
		}
	}
}
