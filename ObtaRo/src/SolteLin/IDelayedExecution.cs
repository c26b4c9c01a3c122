namespace SolteLin
{
  using System;

  /// <summary>
  /// This interface is used for delaying task to the interface platform
  /// </summary>
  public interface IDelayedExecution
  {
    /// <summary>
    /// Will invoke delayed task to main thread
    /// </summary>
    /// <param name="onUIThread">delayed task</param>
    void OnMainThread(Action onUIThread);
  }
}
