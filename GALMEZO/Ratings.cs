/*
 * Picks, for each tracked statistic, the player with the highest or lowest value in a game's
 * player list, and wraps that player in a Rating. Each rating property scans game.Players again on
 * every read and returns a new Rating. Update rebuilds the observable Items list from those
 * properties, so views bound to it show the current holders. The parameterless constructor leaves
 * game null, so reading any rating property or calling Update then throws NullReferenceException.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace GALMEZO
{
    public class Ratings : DocLibrary.IRatings<Rating>
    {
        /// <summary>
        /// Supplies Players to every rating property; it is set only by the constructor that takes
        /// a game.
        /// </summary>
        private Database.Game game;
        public ObservableCollection<Rating> Items { get { return items; } }
        /// <summary>
        /// Starts with one Rating per award type and no Player, so a bound view can show every
        /// award slot before Update first runs; Update later reorders these into highest/lowest
        /// pairs.
        /// </summary>
        private ObservableCollection<Rating> items = new ObservableCollection<Rating>()
        {
            new Rating() { RatingType = RatingType.Warrior },
            new Rating() { RatingType = RatingType.Destroyer },
            new Rating() { RatingType = RatingType.Invader },
            new Rating() { RatingType = RatingType.Sniper },
            new Rating() { RatingType = RatingType.Invulnerable },
            new Rating() { RatingType = RatingType.Sleepyhead },
            new Rating() { RatingType = RatingType.Pacifist },
            new Rating() { RatingType = RatingType.Researcher },
            new Rating() { RatingType = RatingType.LooseCannon },
            new Rating() { RatingType = RatingType.Kamikadze }
        };

        public Ratings() { }
        public Ratings(Database.Game game) : this()
        {
            this.game = game;
        }
        public void Update()
        {
            // Clearing and re-adding raises a Reset notification followed by ten Add notifications
            // on the same collection instance, so bindings to Items stay attached.
            Items.Clear();
            Items.Add(Warrior);
            Items.Add(Sleepyhead);
            Items.Add(Destroyer);
            Items.Add(Pacifist);
            Items.Add(Invader);
            Items.Add(Researcher);
            Items.Add(Sniper);
            Items.Add(LooseCannon);
            Items.Add(Invulnerable);
            Items.Add(Kamikadze);
        }
        public Rating Warrior
        {
            get
            {
                // The Max inside the predicate is recomputed for every player tested, so the work
                // grows with the square of the player count. On ties, FirstOrDefault returns the
                // earliest player in list order: ratings 5, 9, 9 give the second player. With no
                // players the predicate never runs, so Player is null.
                return new Rating() { RatingType = RatingType.Warrior, Player = game.Players.FirstOrDefault(p => p.Rating == game.Players.Max(pM => pM.Rating)) };
            }
        }
        public Rating Sleepyhead
        {
            get
            {
                // Mirrors Warrior with Min, so with a single player that player holds both awards.
                return new Rating() { RatingType = RatingType.Sleepyhead, Player = game.Players.FirstOrDefault(p => p.Rating == game.Players.Min(pM => pM.Rating)) };
            }
        }
        public Rating Destroyer
        {
            get { return new Rating() { RatingType = RatingType.Destroyer, Player = game.Players.FirstOrDefault(d => d.Frags == game.Players.Max(dM => dM.Frags)) }; }
        }
        public Rating Pacifist
        {
            get { return new Rating() { RatingType = RatingType.Pacifist, Player = game.Players.FirstOrDefault(d => d.Frags == game.Players.Min(dM => dM.Frags)) }; }
        }
        public Rating Invader
        {
            get { return new Rating() { RatingType = RatingType.Invader, Player = game.Players.FirstOrDefault(d => d.Captures == game.Players.Max(dM => dM.Captures)) }; }
        }
        public Rating Researcher
        {
            get { return new Rating() { RatingType = RatingType.Researcher, Player = game.Players.FirstOrDefault(d => d.Captures == game.Players.Min(dM => dM.Captures)) }; }
        }
        public Rating Sniper
        {
            get { return new Rating() { RatingType = RatingType.Sniper, Player = game.Players.FirstOrDefault(d => d.Accuracy == game.Players.Max(dM => dM.Accuracy)) }; }
        }
        public Rating LooseCannon
        {
            get { return new Rating() { RatingType = RatingType.LooseCannon, Player = game.Players.FirstOrDefault(d => d.Accuracy == game.Players.Min(dM => dM.Accuracy)) }; }
        }
        public Rating Invulnerable
        {
            get
            {
                // Fewest deaths wins here, while Kamikadze takes the most deaths.
                return new Rating() { RatingType = RatingType.Invulnerable, Player = game.Players.FirstOrDefault(d => d.DeathsCount == game.Players.Min(dM => dM.DeathsCount)) };
            }
        }
        public Rating Kamikadze
        {
            get { return new Rating() { RatingType = RatingType.Kamikadze, Player = game.Players.FirstOrDefault(d => d.DeathsCount == game.Players.Max(dM => dM.DeathsCount)) }; }
        }


        /// <summary>
        /// The leader properties leave RatingType at its default and use First, which throws
        /// InvalidOperationException on an empty player list instead of returning null.
        /// </summary>
        public Rating ShootsLeader { get { return new Rating() { Player = game.Players.First(d => d.Shoots == game.Players.Max(dM => dM.Shoots)) }; } }
        public Rating HitsLeader { get { return new Rating() { Player = game.Players.First(d => d.Hits == game.Players.Max(dM => dM.Hits)) }; } }
        public Rating AccuracyLeader { get { return new Rating() { Player = game.Players.First(d => d.Accuracy == game.Players.Max(dM => dM.Accuracy)) }; } }
        public Rating FragsLeader { get { return new Rating() { Player = game.Players.First(d => d.Frags == game.Players.Max(dM => dM.Frags)) }; } }
        public Rating CapturesLeader { get { return new Rating() { Player = game.Players.First(d => d.Captures == game.Players.Max(dM => dM.Captures)) }; } }
        /// <summary>
        /// This leader has the lowest Penalty, unlike the other leaders, which have the highest
        /// value.
        /// </summary>
        public Rating PenaltyLeader { get { return new Rating() { Player = game.Players.First(d => d.Penalty == game.Players.Min(dM => dM.Penalty)) }; } }
    }
}
