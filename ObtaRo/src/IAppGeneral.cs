namespace ObtaRo
{
  /// <summary>
  /// This interface is used for printing to the debug console.
  /// </summary>
  public interface IAppGeneral
  { 
    /// <summary>
    /// Writes a string to the debug console.
    /// </summary>
    /// <param name="output">Debug command</param>
    void ConsoleOut(string output);
  }
}
