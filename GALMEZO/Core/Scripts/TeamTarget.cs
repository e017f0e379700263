/*
 * Exposes a Team as a target with children, each created lazily and cached: its tag, its devices
 * as players, its owning script as game, and its leader. Every child resolves the team first, so a
 * null team gives null from each. TeamTarget and LeaderTeamTarget are sealed leaves with the same
 * members. LeaderTeamTarget is the type returned by a game's teamLeader property.
 */
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomTeamTarget : Target<Team>
    {
        private TagTarget _tag;
        private PlayersTarget _players;
        private GameTarget _game;
        private LeaderTarget _leader;

        public CustomTeamTarget(ITarget parent, Func<Dictionary<string, object>, Team> resolve): base(parent, resolve) {
        }
        public CustomTeamTarget(Script game, Func<Dictionary<string, object>, Team> resolve): base(game, resolve){ }

        
        public TagTarget tag {
            get {
                if (_tag == null)
                    _tag = new TagTarget(this, (i) => resolve(i)?.Tag);
                return _tag;
            }
        }
        public PlayersTarget players {
            get {
                // A team's players are its devices. They are returned through the same
                // PlayersTarget type a game uses for its gameSets, so aliveCount works at both
                // levels.
                if (_players == null)
                    _players = new PlayersTarget(this, (i) => resolve(i)?.devices);
                return _players;
            }
        }
        public GameTarget game {
            get {
                if (_game == null)
                    _game = new GameTarget(this, (i) => resolve(i)?.script);
                return _game;
            }
        }
        public LeaderTarget leader {
            get {
                if (_leader == null)
                    _leader = new LeaderTarget(this, (i) => resolve(i)?.leader);
                return _leader;
            }
        }
    }
    public sealed class TeamTarget : CustomTeamTarget
    {
        public TeamTarget(ITarget parent, Func<Dictionary<string, object>, Team> resolve): base(parent, resolve) { }
        public TeamTarget(Script game, Func<Dictionary<string, object>, Team> resolve): base(game, resolve){ }
    }
    public sealed class LeaderTeamTarget : CustomTeamTarget
    {
        public LeaderTeamTarget(ITarget parent, Func<Dictionary<string, object>, Team> resolve): base(parent, resolve) { }
        public LeaderTeamTarget(Script game, Func<Dictionary<string, object>, Team> resolve): base(game, resolve){ }
    }
}
