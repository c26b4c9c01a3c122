namespace SolteLin
{
  /// <summary>
  /// Download interface for cached downloads.
  /// </summary>
  public interface IHttpDownload
  {
    /// <summary>
    /// Retrieve the requested cached data for the specified url
    /// </summary>
    /// <param name="url">Web site to retrieve data from</param>
    /// <returns>Retrieved string</returns>
    string GetString(string url);

    /// <summary>
    /// Cache the data requested.
    /// </summary>
    /// <param name="url">Web site to retrieve data from</param>
    void DownloadImage(string url);

    /// <summary>
    /// Retrieve the requested cached path for the specified url
    /// </summary>
    /// <param name="url">Web site to retrieve data from</param>
    /// <returns>Local path of the image</returns>
    string GetImageUrl(string url);
  }
}
