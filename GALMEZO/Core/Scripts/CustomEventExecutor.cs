/*
 * Defines a script event: an optional chain of clauses acts as a gate, and a list of actions runs
 * concurrently when the gate passes. Each event also has the targets it exposes to clauses and
 * actions. The constructor builds one action factory per ActionType and then calls the virtual
 * initialize method. Derived overrides call base first and append their own targets, so GameTarget
 * always comes first. The add and remove methods replace immutable arrays or relink the chain and
 * then raise change events. Write and Read store the comment, actions and clause chain as XML,
 * recreating each type from its assembly-qualified name through a constructor that takes the
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml;
using System.Collections.Immutable;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    public abstract class CustomEventExecutor: INotifyPropertyChanged, IConfiguredInfo
    {
        /// <summary>
        /// The constructor enumerates every value here, and createAction maps each one to a
        /// concrete action class, so a new value needs a matching case or creation throws.
        /// </summary>
        public enum ActionType
        {
            AddRating,
            ChangeTeam,
            FinishGame,
            GameSettings,
            RestoreGameSettings,
            RestoreTeam,
            RoundStart,
            RoundStop,
            StopGame,

            AulChangeSettings,
            AulSendIrData,
            AulTryGetDamage,
            AulRestoreHealth,

            PlaySound,

            EnergizerSet,
            EnergizerAdd,

            SetTag,
            SetTagRandomOrder,

            CounterSet,
            CounterAdd,
            CounterRun,
            CounterStop,
            CounterSwitch,
        }

        /// <summary>
        /// Handlers receive the affected items and an isAdded flag: true for additions, false for
        /// removals.
        /// </summary>
        public delegate void ActionsChangedEventHandler(CustomEventExecutor sender, Action[] actions, bool isAdded);
        public delegate void ClausesChangedEventHandler(CustomEventExecutor sender, IClause[] clauses, bool isAdded);

        public event ActionsChangedEventHandler ActionsChangedEvent;
        public event ClausesChangedEventHandler ClausesChangedEvent;

        public bool IsAul { get; set; }
        public Script game { get; protected set; }
        public IRules rules { get; protected set; }
        private IClause _clause;
        public IClause clause 
        { 
            get => _clause; 
            // The setter is protected, so outside code changes the chain only through addClause
            // and removeClause, which keep the change events in step.
            protected set { _clause = value; this.NotifyPropertyChanged(PropertyChanged, nameof(clause)); } 
        }
        private string _comment = string.Empty;
        public string Comment
        {
            get => _comment;
            set { _comment = value; this.NotifyPropertyChanged(PropertyChanged, nameof(Comment)); }
        }

        /// <summary>
        /// A factory tied to one ActionType and to the owning event. Every action it creates
        /// receives Event as its constructor argument.
        /// </summary>
        public class ActionCreator
        {
            public ActionType ActionType { get; set; }
            public CustomEventExecutor Event { get; set; }
            

            /// <summary>
            /// Each call returns a new, unconfigured action. Adding it to the event is a separate
            /// step through addActions.
            /// </summary>
            public Action createAction()
            {
                try
                {
                    switch (ActionType)
                    {
                        case ActionType.AddRating:
                            return new ActionAddRating(Event);

                        case ActionType.ChangeTeam:
                            return new ActionChangeTeam(Event);

                        case ActionType.FinishGame:
                            return new ActionFinishGame(Event);

                        case ActionType.GameSettings:
                            return new ActionGameSettings(Event);

                        case ActionType.RestoreGameSettings:
                            return new ActionRestoreGameSettings(Event);

                        case ActionType.RestoreTeam:
                            return new ActionRestoreTeam(Event);

                        case ActionType.RoundStart:
                            return new ActionRoundStart(Event);

                        case ActionType.RoundStop:
                            return new ActionRoundStop(Event);

                        case ActionType.StopGame:
                            return new ActionStopGame(Event);

                        case ActionType.AulSendIrData:
                            return new ActionAULSendIrData(Event);

                        case ActionType.AulChangeSettings:
                            return new ActionAULSettings(Event);

                        case ActionType.AulTryGetDamage:
                            return new ActionAULTryBeDamaged(Event);

                        case ActionType.AulRestoreHealth:
                            return new ActionAULRestoreHealth(Event);

                        case ActionType.PlaySound:
                            return new ActionPlaySound(Event);

                        case ActionType.EnergizerSet:
                            return new ActionEnergizerSetValue(Event);

                        case ActionType.EnergizerAdd:
                            return new ActionEnergizerAddValue(Event);

                        case ActionType.SetTag:
                            return new ActionSetTag(Event);

                        case ActionType.SetTagRandomOrder:
                            return new ActionSetTagRandomOrder(Event);

                        case ActionType.CounterSet:
                            return new ActionCounterSetValue(Event);

                        case ActionType.CounterAdd:
                            return new ActionCounterAddValue(Event);

                        case ActionType.CounterRun:
                            return new ActionCounterRun(Event);

                        case ActionType.CounterStop:
                            return new ActionCounterStop(Event);

                        case ActionType.CounterSwitch:
                            return new ActionCounterSwitch(Event);

                        default:
                            // Reached only by a value cast from outside the declared set. The
                            // exception is logged and then rethrown.
                            throw new InvalidEnumArgumentException();
                    }
                }
                catch
                {
                    BaseExtentionLibrary.xLog.LogMethod(this);
                    throw;
                }
            }
        }
        /// <summary>
        /// This is filled once, in the constructor, and is not changed afterwards.
        /// </summary>
        public ImmutableArray<ActionCreator> actionCreators { get; protected set; }
        /// <summary>
        /// The empty starting value lets every initialize override, beginning with this class's
        /// own, append with Add.
        /// </summary>
        public ImmutableArray<ITarget> targets { get; protected set; } = ImmutableArray<ITarget>.Empty;
        public ImmutableArray<Action> actions { get; protected set; } = ImmutableArray<Action>.Empty;

        public CustomEventExecutor(Script game, IRules rules)
        {
            try
            {
                this.game = game;
                this.rules = rules;

                // Enum.GetValues returns values in ascending numeric order. Because no values are
                // assigned explicitly, that order matches the order in which they are declared.
                ImmutableArray<ActionCreator>.Builder builder = ImmutableArray.CreateBuilder<ActionCreator>();
                foreach (ActionType type in Enum.GetValues(typeof(ActionType)))
                    builder.Add(new ActionCreator() { ActionType = type, Event = this });
                actionCreators = builder.ToImmutable();

                // Because this virtual call runs inside the base constructor, derived overrides
                // execute before any derived constructor body and can use only game and rules.
                initialize();
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        protected virtual void initialize()
        {
            try
            {
                // This selector ignores the inputs and always returns the captured game.
                targets = targets.Add(new GameTarget(game, (i) => game));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// The event handlers receive the same array that was appended, so they see exactly the new
        /// items.
        /// </summary>
        public void addActions(params Action[] range)
        {
            try
            {
                actions = actions.AddRange(range);
                ActionsChangedEvent?.Invoke(this, range, true);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// RemoveRange uses default equality and skips items that are not present, but the event
        /// still reports the whole range as removed.
        /// </summary>
        public void removeActions(params Action[] range)
        {
            try
            {
                actions = actions.RemoveRange(range);
                ActionsChangedEvent?.Invoke(this, range, false);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// The new clause is linked after the current tail. Any successors it already has stay
        /// attached, but the event reports only the clause passed in.
        /// </summary>
        public void addClause(IClause newClause)
        {
            try
            {
                if (clause == null)
                    clause = newClause;
                else
                {
                    IClause last = clause;
                    while (last.nextClause != null)
                        last = last.nextClause;
                    last.nextClause = newClause;
                }
                ClausesChangedEvent?.Invoke(this, new IClause[] { newClause }, true);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// Clauses owned by another event are ignored. Otherwise the predecessor, or the root, is
        /// relinked to the removed clause's successor, and the removed clause keeps its own
        /// nextClause reference.
        /// </summary>
        public void removeClause(IClause removingClause)
        {
            try
            {
                if (removingClause.eventExecutor != this)
                    return;

                var resultClause = removingClause.nextClause;
                if (clause == removingClause)
                    clause = resultClause;
                else
                {
                    IClause lastClause = clause;
                    while (lastClause.nextClause != removingClause)
                        lastClause = lastClause.nextClause;
                    lastClause.nextClause = resultClause;
                }

                ClausesChangedEvent?.Invoke(this, new IClause[] { removingClause }, false);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// With no clause, the actions always run. When the chain resolves to false, the method
        /// returns before any action starts.
        /// </summary>
        public async Task executeAsync(Dictionary<string, object> inputs)
        {
            try
            {
                if (clause != null && !clause.resolve(inputs))
                    return;
                List<Task> taskList = new List<Task>();
                try
                {
                    // Every action is started before any is awaited, so they run concurrently and
                    // share the game's cancellation token.
                    foreach (var item in actions)
                        taskList.Add(item.executeAsync(inputs, game.cancellationToken));

                    // The empty catch that follows absorbs whatever WhenAll throws, including
                    // cancellation, so such exceptions neither reach the caller nor the outer
                    // catch and its log.
                    await Task.WhenAll(taskList);
                }
                catch (Exception) { }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        private const double SERIALIZATION_VERSION = 1;
        public void Write(XmlElement element)
        {
            try
            {
                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());
                // A blank comment is not written. Read then gets an empty string back from
                // GetAttribute.
                if (!string.IsNullOrWhiteSpace(Comment))
                    element.SetAttribute("Comment", Comment);

                //Actions
                var actionsElement = element.OwnerDocument.CreateElement("Actions"); //Actions
                element.AppendChild(actionsElement);

                // Each action gets its own element tagged with its runtime type, which Read needs
                // in order to choose the constructor.
                foreach (var selectedaction in actions)
                {
                    var actionElement = element.OwnerDocument.CreateElement("Action"); //Action
                    actionsElement.AppendChild(actionElement);
                    Type actionType = selectedaction.GetType();
                    actionElement.SetAttribute("AssemblyQualifiedName", actionType.AssemblyQualifiedName);
                    selectedaction.Write(actionElement);
                }

                //Clause
                if (clause != null)
                {
                    // Only the root clause is written here. Clause.Write nests the rest of the
                    // chain inside this element.
                    var clauseElement = element.OwnerDocument.CreateElement("clause");
                    element.AppendChild(clauseElement);
                    clauseElement.SetAttribute("AssemblyQualifiedName", clause.GetType().AssemblyQualifiedName);
                    clause.Write(clauseElement);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void Read(XmlElement element)
        {
            try
            {
                // A missing version attribute makes double.Parse throw, which stops the read.
                var ver = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"), CultureInfo.InvariantCulture);
                Comment = element.GetAttribute("Comment");

                //Actions
                List<Action> actionList = new List<Action>();
                // An Actions child is required, and every child element under it is treated as one
                // action.
                foreach (XmlElement actionElement in element["Actions"])
                {
                    Type type = Type.GetType(actionElement.GetAttribute("AssemblyQualifiedName"));
                    // This reflection requires each action type to have a public constructor that
                    // takes a CustomEventExecutor.
                    var action = (Action)type.GetConstructor(new[] { typeof(CustomEventExecutor) }).Invoke(new[] { this });
                    action.Read(actionElement);
                    actionList.Add(action);
                }

                //Clauses
                clause = null;
                // Before this lookup, clause has been reset to null, so an element without a
                // clause child leaves the event with no gate.
                var clauseElement = element["clause"];
                if (clauseElement != null)
                {
                    Type type = Type.GetType(clauseElement.GetAttribute("AssemblyQualifiedName"));
                    clause = (IClause)type.GetConstructor(new[] { typeof(CustomEventExecutor) }).Invoke(new[] { this });
                    clause.Read(clauseElement);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// A missing clause counts as configured. Otherwise the whole chain must be configured.
        /// </summary>
        public bool IsSelfConfigured => clause?.IsFullyConfigured ?? true;
        /// <summary>
        /// Every action must be fully configured. An empty action list counts as configured.
        /// </summary>
        public bool IsChildrenConfigured => !actions.Any(p => !p.IsFullyConfigured);
        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
