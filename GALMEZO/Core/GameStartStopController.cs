/*
 * Enables and disables the start and stop actions through the CanStart and CanStop events, and
 * reports a seconds countdown through SecondsLeftChanged. Adding game sets before a game opens a
 * short countdown, and each further addition lengthens it by one second. Starting a game counts
 * one second per set before stop is allowed, and stopping imposes a ten-second wait before start
 * returns. The lock keeps additions and the countdown's decrements from interleaving.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZO.Core {
    public class GameStartStopController {
        private bool _isRunning;
        private int _gameSetsCount;
        private object _lock = new object();
        private bool _isGameStarted;
        private int _secondsLeft;
        public GameStartStopController() {
        }

        public event Action<bool> CanStart;
        public event Action<bool> CanStop;
        public event Action<int> SecondsLeftChanged;

        int SecondsLeft {
            get => _secondsLeft;
            set {
                _secondsLeft = value;
                SecondsLeftChanged?.Invoke(_secondsLeft);
            }
        }

        /// <summary>
        /// The count is always recorded, but while a game runs nothing else changes. Dropping to
        /// zero clears the countdown, so a running countdown ends on its next tick.
        /// </summary>
        public void GameSetsCountChanged(int gameSetsCount, bool added) {
            _gameSetsCount = gameSetsCount;
            if (_isGameStarted) return;
            if (gameSetsCount == 0) {
                CanStart?.Invoke(false);
                SecondsLeft = 0;
                return;
            }
            if (!added) return;
            lock (_lock) {
                CanStart?.Invoke(false);
                // Writing the field directly skips an event, so the first addition from zero gives
                // one notification of 3 rather than 2 and then 3.
                if (_secondsLeft == 0) _secondsLeft = 2;
                SecondsLeft++;
            }
            // Only the first caller runs the countdown, blocking its own thread until it reaches
            // zero. Calls made meanwhile just extend it.
            if (!_isRunning) {
                _isRunning = true;
                RunCountDownTask();
                CanStart?.Invoke(_gameSetsCount > 0);
                _isRunning = false;
            }
        }

        public void GameStarted() {
            _isGameStarted = true;
            CanStop?.Invoke(false);
            CanStart?.Invoke(false);
            // Counts down one second per game set on a background thread, then enables stop.
            Task.Run(() => {
                SecondsLeft = _gameSetsCount;
                while (SecondsLeft > 0) {
                    Thread.Sleep(1000);
                    if (SecondsLeft > 0) SecondsLeft--;
                }
                CanStop?.Invoke(true);
            });
        }

        public void GameStopped() {
            Task.Run(() => {
                _isRunning = true;
                _isGameStarted = false;
                SecondsLeft = 10;
                RunCountDownTask();
                CanStart?.Invoke(_gameSetsCount > 0);
                _isRunning = false;
            });
        }

        private void RunCountDownTask() {
            while (true) {
                Thread.Sleep(1000);
                lock (_lock) {
                    if (SecondsLeft > 0) SecondsLeft--;
                    if (SecondsLeft <= 0) break;
                }
            }
        }
    }
}
