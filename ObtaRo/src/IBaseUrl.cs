namespace ObtaRo
{
  /// <summary>
  /// This interface is used for updating Api and localization variables at startup
  /// </summary>
  public interface IBaseUrl
  {
    /// <summary>
    /// Will return the API host and service directory for the platform
    /// </summary>
    /// <returns>Setting</returns>
    string Get();
  }
}
