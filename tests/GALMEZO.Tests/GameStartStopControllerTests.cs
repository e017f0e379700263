using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GALMEZO.Core;
using Xunit;

namespace GALMEZO.Tests
{
    public class GameStartStopControllerTests
    {
        private readonly GameStartStopController controller = new GameStartStopController();
        private readonly List<bool> canStart = new List<bool>();
        private readonly List<bool> canStop = new List<bool>();
        private readonly List<int> seconds = new List<int>();

        public GameStartStopControllerTests()
        {
            // The handlers lock their lists because later events arrive while the test thread
            // sleeps in WaitFor.
            controller.CanStart += v => { lock (canStart) canStart.Add(v); };
            controller.CanStop += v => { lock (canStop) canStop.Add(v); };
            controller.SecondsLeftChanged += v => { lock (seconds) seconds.Add(v); };
        }

        private static void WaitFor(List<bool> list, int count)
        {
            // Waits at most 300 × 50 ms = 15 s, longer than the 10 s lock-out. A shortfall is
            // reported by the assertion that follows, not here.
            for (int i = 0; i < 300 && list.Count < count; i++) Thread.Sleep(50);
        }

        [Fact]
        public void StartAndStopAreDebouncedAroundAGame()
        {
            // A game set joins a team: Start is off for the 2 s countdown, plus 1 s, then on again.
            controller.GameSetsCountChanged(1, true);
            // These are checked without waiting, so this call returns only after its countdown has
            // reached 0.
            Assert.Equal(new[] { false, true }, canStart);
            Assert.Equal(3, seconds[0]);
            Assert.Equal(0, seconds.Last());

            // The game starts: Stop is off for one second per game set, then on.
            controller.GameStarted();
            WaitFor(canStop, 2);
            Assert.Equal(new[] { false, true }, canStop);

            // The game stops: Start is off for 10 s before it comes back.
            seconds.Clear();
            canStart.Clear();
            controller.GameStopped();
            // Allows up to 15 s for Start to come back after the 10 s lock-out.
            WaitFor(canStart, 1);
            Assert.Equal(new[] { true }, canStart);
            Assert.Equal(10, seconds[0]);
        }

        [Fact]
        public void LastGameSetLeavingDisablesStartAtOnce()
        {
            controller.GameSetsCountChanged(0, false);
            Assert.Equal(new[] { false }, canStart);
            Assert.Equal(new[] { 0 }, seconds);
        }
    }
}
