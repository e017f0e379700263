/*
 * Static event that stopGameAsync raises after the selected script stops.
 */
using System;

namespace GALMEZO.Core
{
  public static class GameFinishedNotifier
  {
    public static event Action GameFinished;

    public static void NotifyGameFinished()
    {
      GameFinished?.Invoke();
    }
  }
}
