/*
 * Exposes a Script as a target with four children, each created lazily and cached: its teams, its
 * gameSets as players, its leader and its leading team. Each child's resolve function first
 * resolves the script and then reads one member, so a null script gives null for every child.
 * GameTarget is the sealed leaf and adds only constructors.
 */
using System;
using System.Collections.Generic;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomGameTarget : Target<Script>
    {
        TeamsTarget _teams;
        PlayersTarget _players;
        LeaderTarget _leader;
        LeaderTeamTarget _teamLeader;

        public CustomGameTarget(ITarget parent, Func<Dictionary<string, object>, Script> resolve): base(parent, resolve) { }
        public CustomGameTarget(Script game, Func<Dictionary<string, object>, Script> resolve): base(game, resolve){ }
        public TeamsTarget teams
        {
            get {
                if (_teams == null)
                    _teams = new TeamsTarget(this, (i) => resolve(i)?.teams);
                return _teams;
            }
        }
        public PlayersTarget players
        {
            get {
                // Players here are the script's gameSets. A team's players come from its devices
                // instead, but both feed the same PlayersTarget type.
                if (_players == null)
                    _players = new PlayersTarget(this, (i) => resolve(i)?.gameSets);
                return _players;
            }
        }

        public LeaderTarget leader
        {
            get {
                if (_leader == null)
                    _leader = new LeaderTarget(this, (i) => resolve(i)?.leader);
                return _leader;
            }
        }

        public LeaderTeamTarget teamLeader
        {
            get {
                if (_teamLeader == null)
                    _teamLeader = new LeaderTeamTarget(this, (i) => resolve(i)?.teamLeader);
                return _teamLeader;
            }
        }

    }

    public sealed class GameTarget : CustomGameTarget
    {
        public GameTarget(ITarget parent, Func<Dictionary<string, object>, Script> resolve): base(parent, resolve) { }
        public GameTarget(Script game, Func<Dictionary<string, object>, Script> resolve): base(game, resolve){ }
    }
}
