namespace ObtaRo
{
  /// <summary>
  /// This interface is used for updating filter preferences to the settings screen
  /// </summary>
  public interface ISettingsClient
  { 
    /// <summary>
    /// Update the settings model
    /// </summary>
    /// <param name="filters">Active filters</param>
    /// <param name="mode">Normal, History, Temperature</param>
    /// <param name="trend">Trend mode activated</param>
    void Update(Filters filters, Mode mode, Trend trend);
  }
}
