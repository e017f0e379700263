/*
 * Drives a two-panel info display in which each side shows one team and up to ten device game
 * sets, paging through longer device lists over successive timer ticks. The constructor fills both
 * panels with ten slot wrappers and starts a one-shot timer that fires at once. Each onTimer run
 * disposes that timer and picks a team and a device slice for each side from the selected script's
 * teamsCount. It then runs changeLeftTeam and changeRightTeam together, waits for both, and arms a
 * new one-shot timer unless Close has been called. The page counters, the rating phase counter and
 * the LeftTeam and RightTeam properties carry state from one tick to the next, and when rating
 * display is on, ratings replace the team panels for part of each cycle.
 */
namespace GALMEZO.Views
{
    using BaseExtentionLibrary;
    using BaseExtentionLibrary.Extentions;
    using GALMEZO.Core.Devices;
    using GALMEZO.Core.Scripts;
    using GALMEZO.Database;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using GALMEZO;

    /// <summary>
    /// Bindable members raise PropertyChanged through the NotifyPropertyChanged extension, but
    /// LeftPartGameSet and RightPartGameSet raise nothing and are assigned only in the constructor.
    /// </summary>
    public class InfoWindowModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Core.Core _core = null;
        public Core.Core core
        {
            get
            {
                return _core;
            }
            set
            {
                this._core = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(core));
            }
        }

        public GlobalSettings settings => GlobalSettings.Instance;

        private ObservableCollection<Rating> ratings = new ObservableCollection<Rating>();
        public ObservableCollection<Rating> Ratings
        {
            get => ratings;
            set
            {
                ratings = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Ratings));
            }
        }

        /// <summary>
        /// Each side gets ten wrappers, built once in the constructor. The change methods refill
        /// these slots in place rather than replacing the array, so this slot count fixes how many
        /// game sets each side can show.
        /// </summary>
        private ImmutableArray<GameSetWrapper> leftPartGameSet = ImmutableArray<GameSetWrapper>.Empty;
        public ImmutableArray<GameSetWrapper> LeftPartGameSet
        {
            get => leftPartGameSet;
            set
            {
                leftPartGameSet = value;
            }
        }

        private ImmutableArray<GameSetWrapper> rightPartGameSet = ImmutableArray<GameSetWrapper>.Empty;
        public ImmutableArray<GameSetWrapper> RightPartGameSet
        {
            get => rightPartGameSet;
            set
            {
                rightPartGameSet = value;
            }
        }


        private int mode = 0;
        private Team _leftTeam = null;
        public Team LeftTeam
        {
            get => _leftTeam;
            protected set
            {
                _leftTeam = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(LeftTeam));
            }
        }

        private Team _rightTeam = null;
        public Team RightTeam
        {
            get => _rightTeam;
            protected set
            {
                _rightTeam = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(RightTeam));
            }
        }

        /// <summary>
        /// This stays false while a team swap is pending or while ratings are shown. changeLeftTeam
        /// sets it true again only when ratings are hidden, and while it is true each slot update
        /// is staggered by 100 ms.
        /// </summary>
        public bool _leftRunAnimation = false;
        public bool LeftRunAnimation
        {
            get => _leftRunAnimation;
            protected set
            {
                _leftRunAnimation = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(LeftRunAnimation));
            }
        }

        public bool _rightRunAnimation = false;
        public bool RightRunAnimation
        {
            get => _rightRunAnimation;
            protected set
            {
                _rightRunAnimation = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(RightRunAnimation));
            }
        }

        public bool ratingAnimation = false;
        public bool RatingAnimation
        {
            get => ratingAnimation;
            protected set
            {
                // Every assignment, true or false, rebuilds the rating list for the selected
                // script's game and replaces Ratings with its items. Update runs only when a game
                // exists, so without one the list comes from a Ratings object that was never
                // updated.
                Game selectedGame = core.selectedScript.gameInDb;
                Ratings ratings = new Ratings(selectedGame);
                if (selectedGame != null)
                {
                    ratings.Update();
                }
                this.Ratings = ratings.Items;
                ratingAnimation = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(RatingAnimation));
            }
        }

        public InfoWindowModel(Core.Core core)
        {
            try
            {
                // The field is assigned directly, so no PropertyChanged is raised during
                // construction.
                this._core = core;
                var leftBuilder = ImmutableArray.CreateBuilder<GameSetWrapper>();
                var rightBuilder = ImmutableArray.CreateBuilder<GameSetWrapper>();
                // Ten slots per side match the paging below: two-team pages cap a team at ten
                // devices, and one-team pages of up to twenty are split between the two sides.
                for (int i = 0; i < 10; i++)
                {
                    leftBuilder.Add(new GameSetWrapper());
                    rightBuilder.Add(new GameSetWrapper());
                }
                LeftPartGameSet = leftBuilder.ToImmutableArray();
                RightPartGameSet = rightBuilder.ToImmutableArray();
                // A due time of 0 with period Infinite makes a one-shot that fires immediately.
                // onTimer re-creates the timer itself after each tick, so ticks never overlap.
                timer = new Timer(onTimer, null, 0, Timeout.Infinite);
            }
            catch
            {
                // Logs the failing method and rethrows the exception unchanged to the caller.
                xLog.LogMethod(this);
                throw;
            }
        }

        protected async Task changeLeftTeam(Team newTeam, GameSet[] left)
        {
            try
            {
                // A different team first hides the side and waits 600 ms before swapping, so the
                // hide can play out. Teams are compared with the != operator, and null on both
                // sides counts as unchanged.
                if (LeftTeam != newTeam)
                {
                    LeftRunAnimation = false;
                    await Task.Delay(600);
                    LeftTeam = newTeam;
                }
                // Walks every slot, filling it by position and passing null to slots beyond the
                // slice, so entries left from a longer previous page are cleared. With the side
                // visible, each slot waits 100 ms, about one second for ten slots; right after a
                // swap the flag is false and all slots fill at once.
                int i = 0;
                while (i < LeftPartGameSet.Length)
                {
                    LeftPartGameSet[i].showGameSet(i < left.Length ? left[i] : null, LeftRunAnimation);
                    if (LeftRunAnimation)
                    {
                        await Task.Delay(100);
                    }
                    i++;
                }
                // Makes the side visible again after a swap unless ratings are on screen, in which
                // case both sides stay hidden until RatingAnimation turns false.
                if (!LeftRunAnimation && !RatingAnimation)
                {
                    LeftRunAnimation = true;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected async Task changeRightTeam(Team newTeam, GameSet[] right)
        {
            try
            {
                // Mirrors changeLeftTeam for the right panel, using RightRunAnimation.
                if (RightTeam != newTeam)
                {
                    RightRunAnimation = false;
                    await Task.Delay(600);
                    RightTeam = newTeam;
                }
                int i = 0;
                while (i < RightPartGameSet.Length)
                {
                    RightPartGameSet[i].showGameSet(i < right.Length ? right[i] : null, RightRunAnimation);
                    if (RightRunAnimation)
                    {
                        await Task.Delay(100);
                    }
                    i++;
                }
                if (!RightRunAnimation && !RatingAnimation)
                {
                    RightRunAnimation = true;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private Timer timer;
        private bool closed;
        /// <summary>
        /// The closed flag stops a tick that is already running from arming a new timer after this
        /// disposal.
        /// </summary>
        public void Close()
        {
            closed = true;
            timer?.Dispose();
        }
        /// <summary>
        /// These are byte page counters, one per side, plus the rating phase counter. All of them
        /// persist between ticks and are wrapped back to 0 by onTimer.
        /// </summary>
        private byte currentCircleForLeft = 0;
        private byte currentCircleForRight = 0;
        private byte currentRating = 0;
        private async void onTimer(object state)
        {
            try
            {
                // Disposes the timer that fired. The next one is created only after the animations
                // below finish, so a slow tick pushes the following tick back rather than
                // overlapping it.
                timer?.Dispose();

                List<GameSet> left = new List<GameSet>();
                List<GameSet> right = new List<GameSet>();
                // Reads the devices of the first four teams on every tick whatever teamsCount is,
                // so the script's teams must hold at least four entries.
                var gamesetsTeam1 = core.selectedScript.teams[0].devices;
                var gamesetsTeam2 = core.selectedScript.teams[1].devices;
                var gamesetsTeam3 = core.selectedScript.teams[2].devices;
                var gamesetsTeam4 = core.selectedScript.teams[3].devices;

                int teamsCount = core.selectedScript.teamsCount;
                // The rating phase spans 2*teamsCount+1 ticks. Below teamsCount, teams are shown;
                // at teamsCount, ratings appear and both sides are hidden; ratings stay up through
                // 2*teamsCount-1; at 2*teamsCount they are hidden and the counter resets. With
                // teamsCount 2: ticks 0–1 show teams, 2–3 show ratings, and tick 4 hides them
                // before the counter returns to 0.
                if (GlobalSettings.Instance.ShowRaiting)
                {
                    if (currentRating < teamsCount)
                    {
                        RatingAnimation = false;
                    }
                    if (currentRating == teamsCount)
                    {
                        RatingAnimation = true;
                        LeftRunAnimation = false;
                        RightRunAnimation = false;
                    }
                    if (currentRating == teamsCount * 2)
                    {
                        RatingAnimation = false;
                    }
                }
                // Counts other than 1 to 4 skip the display update but still re-arm the timer and
                // advance the rating phase.
                switch (core.selectedScript.teamsCount)
                {
                    case 1:
                        {
                            // With one team, each page holds up to twenty devices shared between
                            // both sides. For 45 devices, 44/20+1 gives 3 pages and ceil(45/3)
                            // gives 15 per page, so page 0 takes devices 0–14. With no devices,
                            // -1/20 truncates to 0, giving one empty page that clears every slot.
                            int whichCircleCountFromMax = (gamesetsTeam1.Length - 1) / 20 + 1; // (уровень очереди с максимальным количеством устройств - 1 ) деленное на 20 + 1
                            int countForCircle = (int)Math.Ceiling((Double)gamesetsTeam1.Length / whichCircleCountFromMax); // округляем вверх 205 / 2           
                            // Both counters are reset against the same page count, so they stay in
                            // step.
                            if (currentCircleForLeft >= whichCircleCountFromMax)
                            {
                                currentCircleForLeft = 0;
                            }
                            if (currentCircleForRight >= whichCircleCountFromMax)
                            {
                                currentCircleForRight = 0;
                            }
                            int idx = 0;
                            // Alternates devices between the sides, even positions left and odd
                            // positions right, so a 15-device page puts 8 on the left and 7 on the
                            // right.
                            foreach (var set in gamesetsTeam1.Skip(countForCircle * currentCircleForLeft).Take(countForCircle).ToArray())
                            {
                                (idx++ % 2 == 0 ? left : right).Add(set);
                            }
                            var leftAnimTask = changeLeftTeam(core.selectedScript.teams[0], left.ToArray());
                            // The right side carries no team of its own here. Passing null hides
                            // it only when a team was shown there before.
                            var rightAnimTask = changeRightTeam(null, right.ToArray());
                            await Task.WhenAll(leftAnimTask, rightAnimTask);
                            currentCircleForLeft++;
                            currentCircleForRight++;
                        }
                        break;
                    case 2:
                        {
                            // Each team keeps its own side, with pages of up to ten devices
                            // balanced by the ceiling division. For 25 devices, 24/10+1 gives 3
                            // pages of ceil(25/3) = 9, shown as 9, 9 and 7.
                            int whichCircleCountFromMaxTeam1 = (gamesetsTeam1.Length - 1) / 10 + 1;
                            int countForCircleTeam1 = (int)Math.Ceiling((Double)gamesetsTeam1.Length / whichCircleCountFromMaxTeam1);
                            int whichCircleCountFromMaxTeam2 = (gamesetsTeam2.Length - 1) / 10 + 1;
                            int countForCircleTeam2 = (int)Math.Ceiling((Double)gamesetsTeam2.Length / whichCircleCountFromMaxTeam2); // округляем вверх 205 / 2                    
                            
                            // Each side wraps on its own team's page count, so a team with fewer
                            // pages restarts sooner.
                            if (currentCircleForLeft >= whichCircleCountFromMaxTeam1)
                            {
                                currentCircleForLeft = 0;
                            }
                            if (currentCircleForRight >= whichCircleCountFromMaxTeam2)
                            {
                                currentCircleForRight = 0;
                            }
                            
                            var leftAnimTask = changeLeftTeam(core.selectedScript.teams[0], gamesetsTeam1.Skip(countForCircleTeam1 * currentCircleForLeft).Take(countForCircleTeam1).ToArray());
                            var rightAnimTask = changeRightTeam(core.selectedScript.teams[1], gamesetsTeam2.Skip(countForCircleTeam2 * currentCircleForRight).Take(countForCircleTeam2).ToArray());
                            await Task.WhenAll(leftAnimTask, rightAnimTask);
                            currentCircleForLeft++;
                            currentCircleForRight++;
                        }
                        break;
                    case 3:
                        // With three teams on two sides, each team's page count and page size use
                        // the same ten-per-page formula, indexed 0 to 2 through circleCounts and
                        // circleSizes.
                        int whichCircleCountFromMax1 = (gamesetsTeam1.Length - 1) / 10 + 1;
                        int countForCircle1 = (int)Math.Ceiling((Double)gamesetsTeam1.Length / whichCircleCountFromMax1); // округляем вверх 205 / 2

                        int whichCircleCountFromMax2 = (gamesetsTeam2.Length - 1) / 10 + 1;
                        int countForCircle2 = (int)Math.Ceiling((Double)gamesetsTeam2.Length / whichCircleCountFromMax2); // округляем вверх 205 / 2

                        int whichCircleCountFromMax3 = (gamesetsTeam3.Length - 1) / 10 + 1;
                        int countForCircle3 = (int)Math.Ceiling((Double)gamesetsTeam3.Length / whichCircleCountFromMax3); // округляем вверх 205 / 2

                        int[] circleCounts = new int[] { whichCircleCountFromMax1, whichCircleCountFromMax2, whichCircleCountFromMax3 };
                        int[] circleSizes = new int[] { countForCircle1, countForCircle2, countForCircle3 };

                        {
                            // The team index on each side is recovered from the team that side
                            // currently shows, defaulting to 0 when it matches neither teams[1]
                            // nor teams[2]. On the first tick both sides are null, so left becomes
                            // 0 and right, being equal, is moved to 1.
                            int LastCircleLeft = LeftTeam == core.selectedScript.teams[2] ? 2 : LeftTeam == core.selectedScript.teams[1] ? 1 : 0;
                            int LastCircleRight = RightTeam == core.selectedScript.teams[2] ? 2 : RightTeam == core.selectedScript.teams[1] ? 1 : 0;

                            if (LastCircleLeft == LastCircleRight)
                                LastCircleRight = 1;

                            // When a side has shown all pages of its team, it restarts at page 0
                            // on the one team index that neither side holds. Starting with left 0
                            // and right 1, left moves to 2 once team 0 is done, and right later
                            // moves to 0 once team 1 is done.
                            if (currentCircleForLeft >= circleCounts[LastCircleLeft])
                            {
                                currentCircleForLeft = 0;
                                LastCircleLeft = new[] { 0, 1, 2 }.Except(new[] { LastCircleLeft, LastCircleRight }).First();
                            }
                            if (currentCircleForRight >= circleCounts[LastCircleRight])
                            {
                                currentCircleForRight = 0;
                                LastCircleRight = new[] { 0, 1, 2 }.Except(new[] { LastCircleLeft, LastCircleRight }).First();
                            }

                            var gamesetsForLeft = (LastCircleLeft == 1 ? gamesetsTeam2 : (LastCircleLeft == 0 ? gamesetsTeam1 : gamesetsTeam3));
                            var gamesetsForRight = (LastCircleRight == 1 ? gamesetsTeam2 : (LastCircleRight == 0 ? gamesetsTeam1 : gamesetsTeam3));

                            // Slices the chosen team's current page using that team's own page
                            // size.
                            left = gamesetsForLeft.Skip(circleSizes[LastCircleLeft] * currentCircleForLeft).Take(circleSizes[LastCircleLeft]).ToArray().ToList();
                            right = gamesetsForRight.Skip(circleSizes[LastCircleRight] * currentCircleForRight).Take(circleSizes[LastCircleRight]).ToArray().ToList();

                            var leftAnimTask = changeLeftTeam(LastCircleLeft == 1 ? core.selectedScript.teams[1] : (LastCircleLeft == 0 ? core.selectedScript.teams[0] : core.selectedScript.teams[2]), left.ToArray());
                            var rightAnimTask = changeRightTeam(LastCircleRight == 1 ? core.selectedScript.teams[1] : (LastCircleRight == 0 ? core.selectedScript.teams[0] : core.selectedScript.teams[2]), right.ToArray());

                            await Task.WhenAll(leftAnimTask, rightAnimTask);

                            currentCircleForLeft++;
                            currentCircleForRight++;
                        }
                        break;
                    case 4:
                        // With four teams, the left side pages through team 1 then team 2, and the
                        // right side through team 3 then team 4, at up to ten devices a page. If
                        // team 1 has 15 devices and team 2 has 5, that gives 2 pages of 8 and 1
                        // page of 5, so the left counter runs from 0 to 2.
                        int halfRoundForLeft = (gamesetsTeam1.Length - 1) / 10 + 1;
                        int halfCountForLeft = (int)Math.Ceiling((Double)gamesetsTeam1.Length / halfRoundForLeft);

                        int halfRoundForRight = (gamesetsTeam3.Length - 1) / 10 + 1;
                        int halfCountForRight = (int)Math.Ceiling((Double)gamesetsTeam3.Length / halfRoundForRight);

                        int halfRoundForLeft_Second = (gamesetsTeam2.Length - 1) / 10 + 1;
                        int halfCountForLeft_Second = (int)Math.Ceiling((Double)gamesetsTeam2.Length / halfRoundForLeft_Second);

                        int halfRoundForRight_Second = (gamesetsTeam4.Length - 1) / 10 + 1;
                        int halfCountForRight_Second = (int)Math.Ceiling((Double)gamesetsTeam4.Length / halfRoundForRight_Second);

                        int whichCircleCountFromMaxLeft = halfRoundForLeft + halfRoundForLeft_Second;
                        int whichCircleCountFromMaxRight = halfRoundForRight + halfRoundForRight_Second;

                        if (currentCircleForLeft >= whichCircleCountFromMaxLeft)
                        {
                            currentCircleForLeft = 0;
                        }
                        if (currentCircleForRight >= whichCircleCountFromMaxRight)
                        {
                            currentCircleForRight = 0;
                        }

                        {
                            // Counters below the first team's page count address that team. Higher
                            // values, minus that count, address the second team's pages, so
                            // counter 2 in the example above is page 0 of team 2.
                            var gamesetsForLeft = currentCircleForLeft < halfRoundForLeft ? gamesetsTeam1 : gamesetsTeam2;

                            var countForLeft = currentCircleForLeft < halfRoundForLeft ? halfCountForLeft : halfCountForLeft_Second;

                            var CurrentCircleLeft = currentCircleForLeft < halfRoundForLeft ? currentCircleForLeft : currentCircleForLeft - halfRoundForLeft;

                            var gamesetsForRight = currentCircleForRight < halfRoundForRight ? gamesetsTeam3 : gamesetsTeam4;


                            var countForRight = currentCircleForRight < halfRoundForRight ? halfCountForRight : halfCountForRight_Second;

                            var currentCircleRight = currentCircleForRight < halfRoundForRight ? currentCircleForRight : currentCircleForRight - halfRoundForRight;

                            left = gamesetsForLeft.Skip(countForLeft * CurrentCircleLeft).Take(countForLeft).ToArray().ToList();
                            right = gamesetsForRight.Skip(countForRight * currentCircleRight).Take(countForRight).ToArray().ToList();

                            var leftAnimTask = changeLeftTeam(currentCircleForLeft < halfRoundForLeft ? core.selectedScript.teams[0] : core.selectedScript.teams[1], left.ToArray());
                            var rightAnimTask = changeRightTeam(currentCircleForRight < halfRoundForRight ? core.selectedScript.teams[2] : core.selectedScript.teams[3], right.ToArray());

                            await Task.WhenAll(leftAnimTask, rightAnimTask);

                            currentCircleForLeft++;
                            currentCircleForRight++;

                        }
                        break;
                }
                // Arms a new one-shot timer for the configured number of seconds, counted from the
                // end of this tick's animations.
                if (!closed) timer = new Timer(onTimer, null, GlobalSettings.Instance.InfoWindowUpdatePeriod * 1000, Timeout.Infinite);
                if (GlobalSettings.Instance.ShowRaiting)
                {
                    // Advances the rating phase only after this tick's display work, wrapping to 0
                    // once it reaches 2*teamsCount.
                    if (currentRating < teamsCount * 2)
                    {
                        currentRating++;
                    }
                    else
                    {
                        currentRating = 0;
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
