namespace ObtaRo
{
	/// <summary>
	/// Platform analytics service, resolved by GASConnect through DependencyService.
	/// </summary>
	public interface IGAService
	{
		void Track_App_Page(string PageNameToTrack);
		void Track_App_Event(string GAEventCategory, string EventToTrack);
		void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException);
	}
}
