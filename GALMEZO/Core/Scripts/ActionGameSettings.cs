/*
 * Holds three player-targeted actions that change what a set of GameSet devices holds and then
 * push it to them. ActionGameSettings copies each target's current settings, overwrites only the
 * fields whose parameters are enabled and writes the result. ActionRestoreGameSettings assigns
 * null settings and writes. ActionRestoreTeam moves a device back to its default team through the
 * script, or assigns null settings if it is already there, and then writes. In all three, the
 * write for each target is started inside the loop and all writes are awaited together.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GALMEZO.Core.Scripts
{
    internal class ActionGameSettings : ActionOnPlayer
    {
        public ActionGameSettings(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        /// <summary>
        /// These keys must match those used in initializeParams exactly; the colour and frequency
        /// pairs cover color100, death and damaged.
        /// </summary>
        public ParameterEnum<Team.TeamColor> paramColor => (ParameterEnum<Team.TeamColor>)parameters["paramColor"];
        public ParameterEnum<Team.TeamColorFrequency> paramColorFrequency => (ParameterEnum<Team.TeamColorFrequency>)parameters["paramColorFrequency"];
        public ParameterEnum<Team.TeamColor> paramColorDeath => (ParameterEnum<Team.TeamColor>)parameters["paramColorDeath"];
        public ParameterEnum<Team.TeamColorFrequency> paramColorDeathFrequency => (ParameterEnum<Team.TeamColorFrequency>)parameters["paramColorDeathFrequency"];
        public ParameterEnum<Team.TeamColor> paramColorDamaged => (ParameterEnum<Team.TeamColor>)parameters["paramColorDamaged"];
        public ParameterEnum<Team.TeamColorFrequency> paramColorDamagedFrequency => (ParameterEnum<Team.TeamColorFrequency>)parameters["paramColorDamagedFrequency"];

        public ParameterEnum<Team.TimeUnbreakable> paramTimeUnbreakable => (ParameterEnum<Team.TimeUnbreakable>)parameters["paramTimeUnbreakable"];
        public ParameterEnum<Team.TimeBetweenShots> paramTimeBetweenShots => (ParameterEnum<Team.TimeBetweenShots>)parameters["paramTimeBetweenShots"];
        public ParameterEnum<Team.HealthPoints> paramHealthPoints => (ParameterEnum<Team.HealthPoints>)parameters["paramHealthPoints"];
        public ParameterEnum<Team.TimeRevival> paramTimeRevival => (ParameterEnum<Team.TimeRevival>)parameters["paramTimeRevival"];
        public ParameterEnum<Team.TimeShock> paramTimeShock => (ParameterEnum<Team.TimeShock>)parameters["paramTimeShock"];
        public ParameterEnum<Team.Damage> paramDamageFromEnemyLeft => (ParameterEnum<Team.Damage>)parameters["paramDamageFromEnemyLeft"];
        public ParameterEnum<Team.Damage> paramDamageFromEnemyRight => (ParameterEnum<Team.Damage>)parameters["paramDamageFromEnemyRight"];
        public ParameterEnum<Team.Damage> paramDamageFromEnemyBack => (ParameterEnum<Team.Damage>)parameters["paramDamageFromEnemyBack"];
        public ParameterEnum<Team.Damage> paramDamageFromEnemyBlaster => (ParameterEnum<Team.Damage>)parameters["paramDamageFromEnemyBlaster"];

        /// <summary>
        /// A default only takes effect when its parameter is enabled; a disabled parameter leaves
        /// the target's own value as it was in executeActionAsync.
        /// </summary>
        protected override void initializeParams()
        {
            try
            {
                // Each parameter is created with the same (this, false) arguments and only the
                // defaults differ, for example tcf1_0s for the death frequency and tcf0_2s for the
                // damaged frequency.
                parameters.Add("paramColor", new ParameterEnum<Team.TeamColor>(this, false) { paramValue = Team.TeamColor.yellow });
                parameters.Add("paramColorFrequency", new ParameterEnum<Team.TeamColorFrequency>(this, false) { paramValue = Team.TeamColorFrequency.tcfOff });
                parameters.Add("paramColorDeath", new ParameterEnum<Team.TeamColor>(this, false) { paramValue = Team.TeamColor.yellow });
                parameters.Add("paramColorDeathFrequency", new ParameterEnum<Team.TeamColorFrequency>(this, false) { paramValue = Team.TeamColorFrequency.tcf1_0s });
                parameters.Add("paramColorDamaged", new ParameterEnum<Team.TeamColor>(this, false) { paramValue = Team.TeamColor.yellow });
                parameters.Add("paramColorDamagedFrequency", new ParameterEnum<Team.TeamColorFrequency>(this, false) { paramValue = Team.TeamColorFrequency.tcf0_2s });

                // Blaster damage defaults to d0, while the three directional damages default to
                // d1.
                parameters.Add("paramTimeUnbreakable", new ParameterEnum<Team.TimeUnbreakable>(this, false) { paramValue = Team.TimeUnbreakable.tu0_5s });
                parameters.Add("paramTimeBetweenShots", new ParameterEnum<Team.TimeBetweenShots>(this, false) { paramValue = Team.TimeBetweenShots.tbs0_25s });
                parameters.Add("paramHealthPoints", new ParameterEnum<Team.HealthPoints>(this, false) { paramValue = Team.HealthPoints.hp10 });
                parameters.Add("paramTimeRevival", new ParameterEnum<Team.TimeRevival>(this, false) { paramValue = Team.TimeRevival.tr10 });
                parameters.Add("paramTimeShock", new ParameterEnum<Team.TimeShock>(this, false) { paramValue = Team.TimeShock.ts3_00s });
                parameters.Add("paramDamageFromEnemyLeft", new ParameterEnum<Team.Damage>(this, false) { paramValue = Team.Damage.d1 });
                parameters.Add("paramDamageFromEnemyRight", new ParameterEnum<Team.Damage>(this, false) { paramValue = Team.Damage.d1 });
                parameters.Add("paramDamageFromEnemyBack", new ParameterEnum<Team.Damage>(this, false) { paramValue = Team.Damage.d1 });
                parameters.Add("paramDamageFromEnemyBlaster", new ParameterEnum<Team.Damage>(this, false) { paramValue = Team.Damage.d0 });
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        protected override async Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                // Targets are resolved from the trigger inputs by the inherited getTargets; with
                // no targets no write starts and Task.WhenAll completes at once.
                IEnumerable<GameSet> targets = getTargets(inputs);
                List<Task> tasks = new List<Task>();

                foreach (GameSet target in targets)
                {
                    // Cancellation is checked only before each target, so writes already started
                    // for earlier targets are not stopped here; they receive the token themselves.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Edits go to the object Clone returns, and target.settings is replaced in one
                    // assignment after every field is set. For example, with only
                    // paramHealthPoints enabled, the copy keeps all other fields and gets hp10 by
                    // default.
                    var settings = (DeviceSettings)target.settings.Clone();

                    if (paramColor.isEnabled)
                        settings.color100 = paramColor.paramValue;
                    if (paramColorFrequency.isEnabled)
                        settings.color100Frequency = paramColorFrequency.paramValue;
                    if (paramColorDeath.isEnabled)
                        settings.colorDeath = paramColorDeath.paramValue;
                    if (paramColorDeathFrequency.isEnabled)
                        settings.colorDeathFrequency = paramColorDeathFrequency.paramValue;
                    if (paramColorDamaged.isEnabled)
                        settings.colorDamaged = paramColorDamaged.paramValue;
                    if (paramColorDamagedFrequency.isEnabled)
                        settings.colorDamagedFrequency = paramColorDamagedFrequency.paramValue;

                    if (paramTimeUnbreakable.isEnabled)
                        settings.timeUnbreakable = paramTimeUnbreakable.paramValue;
                    if (paramTimeBetweenShots.isEnabled)
                        settings.timeBetweenShots = paramTimeBetweenShots.paramValue;
                    if (paramHealthPoints.isEnabled)
                        settings.healthPoints = paramHealthPoints.paramValue;
                    if (paramTimeRevival.isEnabled)
                        settings.timeRevival = paramTimeRevival.paramValue;
                    if (paramTimeShock.isEnabled)
                        settings.timeShock = paramTimeShock.paramValue;
                    if (paramDamageFromEnemyLeft.isEnabled)
                        settings.damageFromEnemyLeft = paramDamageFromEnemyLeft.paramValue;
                    if (paramDamageFromEnemyRight.isEnabled)
                        settings.damageFromEnemyRight = paramDamageFromEnemyRight.paramValue;
                    if (paramDamageFromEnemyBack.isEnabled)
                        settings.damageFromEnemyBack = paramDamageFromEnemyBack.paramValue;
                    if (paramDamageFromEnemyBlaster.isEnabled)
                        settings.damageFromEnemyBlaster = paramDamageFromEnemyBlaster.paramValue;

                    // The new settings must be in place before the write, because
                    // writeGameSettingsAsync takes no settings argument.
                    target.settings = settings;

                    // The write is started but not awaited here, so all targets are written
                    // concurrently.
                    tasks.Add(target.writeGameSettingsAsync(cancellationToken));
                }

                // If any write fails, WhenAll waits for the others and then rethrows the first
                // failure, which the catch logs and rethrows.
                await Task.WhenAll(tasks);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }

    internal class ActionRestoreGameSettings : ActionOnPlayer
    {
        public ActionRestoreGameSettings(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        protected override void initializeParams() { }

        protected override async Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                // This follows the same shape as ActionGameSettings: resolve the targets, check
                // cancellation per target, start a write, then await them all.
                IEnumerable<GameSet> targets = getTargets(inputs);
                List<Task> tasks = new List<Task>();

                foreach (GameSet target in targets)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Null is assigned rather than a new DeviceSettings, leaving the values to
                    // GameSet, whose write is started right after.
                    target.settings = null;

                    tasks.Add(target.writeGameSettingsAsync(cancellationToken));
                }

                await Task.WhenAll(tasks);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }

    internal class ActionRestoreTeam : ActionOnPlayer
    {
        public ActionRestoreTeam(CustomEventExecutor eventExecutor) : base(eventExecutor) { }

        protected override void initializeParams() { }

        protected override async Task executeActionAsync(Dictionary<string, object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<GameSet> targets = getTargets(inputs);
                List<Task> tasks = new List<Task>();

                // moveDevice is a synchronous call, so a target's move finishes before that
                // target's write is started.
                foreach (GameSet target in targets)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A device away from its default team is moved by the script and its settings
                    // are not cleared here; one already on its default team only has its settings
                    // set to null. For example, a device on team A with default team B is moved,
                    // while a device on B with default B gets null settings.
                    if (target.team != target.defaultTeam)
                    {
                        script.moveDevice(target, target.team, target.defaultTeam);
                    }
                    else
                    {
                        target.settings = null;
                    }

                    // The write runs in both branches, so it sends whatever state the branch that
                    // ran left behind.
                    tasks.Add(target.writeGameSettingsAsync(cancellationToken));
                }

                await Task.WhenAll(tasks);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
