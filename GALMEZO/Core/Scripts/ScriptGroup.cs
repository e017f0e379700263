/*
 * Fixed script categories, each a shared instance with a sort index and a localized name: popular
 * scripts, one to four teams, and templates.
 */
using GALMEZO.Properties;
using System;

namespace GALMEZO.Core.Scripts
{
    public class ScriptGroup
    {
        private ScriptGroup(int sortIndex, String name) {
            SortIndex = sortIndex;
            Name = name;
        }

        /// <summary>
        /// Popular uses 0, team groups use their team count and templates use 100, so ascending
        /// order puts templates last.
        /// </summary>
        public int SortIndex { get; }
        public String Name { get; }

        public static ScriptGroup Popular { get; } = CreatePopular();
        public static ScriptGroup OneTeam { get; } = CreateTeams(1);
        public static ScriptGroup TwoTeams { get; } = CreateTeams(2);
        public static ScriptGroup TreeTeams { get; } = CreateTeams(3);
        public static ScriptGroup FourTeams { get; } = CreateTeams(4);
        public static ScriptGroup Templates { get; } = CreateTemplates();

        /// <summary>
        /// The Create methods build a new instance on every call; compare groups against the static
        /// properties, not against these results.
        /// </summary>
        public static ScriptGroup CreatePopular() {
            return new ScriptGroup(0, Resources.PopularScenarios);
        }

        public static ScriptGroup CreateTeams(int teamCount) {
            return new ScriptGroup(teamCount, String.Format("{0}: {1}", Resources.teamCount, teamCount));
        }
        
        public static ScriptGroup CreateTemplates() {
            return new ScriptGroup(100, Resources.TechnicalScenarios);
        }

        /// <summary>
        /// Returns the shared instance for 1 to 4 teams and null for any other count.
        /// </summary>
        public static ScriptGroup ByTeams(int teamCount) {
            switch (teamCount)
            {
            case 1:
                return OneTeam;
            case 2:
                return TwoTeams;
            case 3:
                return TreeTeams;
            case 4:
                return FourTeams;
            }
            return null;
        }
    }
}
