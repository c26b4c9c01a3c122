namespace SolteLin
{
  /// <summary>
  /// Interface for i18n helper.
  /// </summary>
  public interface Ii18nHelper
  {
    /// <summary>
    /// Gets or sets the base name of the localization file.
    /// </summary>
    string BaseName { get; set; }

    /// <summary>
    /// Determines whether the specified localization file exists.
    /// </summary>
    /// <param name="file">File.</param>
    /// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
    bool FileExists(string file);

    /// <summary>
    /// Gets the contents of the localization file.
    /// </summary>
    /// <returns>The file contents in a text string.</returns>
    /// <param name="file">File.</param>
    string GetFile(string file);
  }
}
