namespace ObtaRo
{
  /// <summary>
  /// This interface is used for updating radio button preferences to the settings model
  /// </summary>
  public interface IRadioGroupContainer
  { 
    /// <summary>
    /// The container of the settings radiobox group
    /// </summary>
    RadioGroup RadioGroup { get; }
  }
};
