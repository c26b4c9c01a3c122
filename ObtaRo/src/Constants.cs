namespace ObtaRo
{
  /// <summary>
  /// Simple flags for determining what app mode is active, units to   
  /// measure with and user experience level.
  /// </summary>
  public enum Mode
  {
    Normal = 0,
    Temperature = 1,
    History = 2
  };

  /// <summary>
  /// The render progression depends on whether the trend mode is active.
  /// </summary>
  public enum RenderingMode
  {
    /// <summary>
    /// Off comes first, so an unset RenderingMode field defaults to Off.
    /// </summary>
    Off,
    Normal,
    Trend,
    History,
    Temperature,
    Metaloid,
    TrendMetaloid
  };

  /// <summary>
  /// Degrees to measure with
  /// </summary>
  public enum TemperatureMode
  {
    /// <summary>
    /// F is value 0, so an unset TemperatureMode defaults to Fahrenheit.
    /// </summary>
    F,
    C,
    K
  };

  /// <summary>
  /// Reports User Experience level
  /// </summary>
  public enum UserMode
  {
    /// <summary>
    /// Off sits below zero so the experience levels keep the values 0, 1 and 2 in rising order.
    /// </summary>
    Off = -1,
    Introductory = 0,
    Intermediate = 1,
    Advanced = 2
  };
}
