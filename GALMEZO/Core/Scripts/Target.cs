/*
 * Defines targets: lazily built expressions that pick game objects such as players, teams or zones
 * when given an input dictionary. It also converts targets to and from path strings. Root targets
 * such as PlayerTarget are looked up in an event executor's targets list. Their properties create
 * child targets whose resolve functions call the parent's resolve and project the result, and each
 * child keeps a parentTarget link. ToPath walks those links up to the root to name a target, and
 * ITargetFromPath parses each string form back, including constant values and tag selections.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GALMEZO.Core.Scripts
{
    public static class ITargetExtension
    {
        /// <summary>
        /// Chooses one of four forms. NULL means no target. Path:&lt;path&gt;Value:&lt;n&gt; is
        /// used for an IValueAsTargetParam target, such as the SelectedByTagTarget that
        /// ITargetFromPath builds. (&lt;type&gt;)&lt;text&gt; is used for constant values; teams
        /// are written as their index in Game.teams or, when derived from another target, as
        /// (&lt;Team type&gt;)Path:&lt;path&gt;. Everything else becomes a plain dotted path such
        /// as PlayerTarget.team.
        /// </summary>
        public static string ToPath(this ITarget target)
        {
            try
            {
                if (target == null) return "NULL";
                else
                    if (target is IValueAsTargetParam)
                {
                    // Tested before the IValue branch, so such targets never fall into it.
                    var value = (target as IValue).Value;
                    return "Path:" + AsPathFromParent(target) + "Value:" + value.ToString();
                }
                else
                        if (target is IValue)
                {
                    if (target is ConstNullableValueTarget<Team>)
                    {
                        if (target.parentTarget != null)
                        {
                            // A team target built over another target stores that parent's path
                            // instead of a fixed team.
                            return "(" + typeof(Team).AssemblyQualifiedName + ")Path:" + AsPathFromParent(target.parentTarget);
                        }
                        else
                        {
                            var value = (target as ConstNullableValueTarget<Team>).Value;
                            // A fixed team is written as its index in Game.teams, and the reader
                            // turns it back with ElementAtOrDefault.
                            var text = (target.Game.teams.IndexOf(value)).ToString();
                            return "(" + typeof(Team).AssemblyQualifiedName + ")" + text;
                        }
                    }
                    else
                    {
                        var value = (target as IValue).Value;
                        var text = value is Team ? target.Game.teams.IndexOf(value as Team).ToString() : value?.ToString();
                        // When the value is null, the type comes from GetValueType and the text
                        // part is empty. A constant 5 gives (<assembly-qualified name of Int32>)5.
                        return "(" + (value?.GetType() ?? target.GetValueType()).AssemblyQualifiedName + ")" + text;
                    }
                }
                else return AsPathFromParent(target);
            }
            catch
            {
                xLog.LogMethod(typeof(ITargetExtension));
                throw;
            }
        }

        /// <summary>
        /// Builds the dotted path by walking parentTarget links upward. At each step it searches
        /// the parent's properties for one whose type accepts the child and whose current value is
        /// that same instance, then prepends .Name. The lazily cached child properties return the
        /// same object on every read, which is what lets this match. A step with no matching
        /// property adds nothing.
        /// </summary>
        private static string AsPathFromParent(this ITarget target)
        {
            try
            {
                ITarget nextTarget = target;
                ITarget previousTarget = target.parentTarget;
                StringBuilder path = new StringBuilder();
                while (previousTarget != null)
                {
                    foreach (var prop in previousTarget.GetType().GetProperties())
                    {
                        if (prop.PropertyType.IsInstanceOfType(nextTarget))
                        {
                            if (prop.GetValue(previousTarget) == nextTarget)
                            {
                                path.Insert(0, prop.Name);
                                path.Insert(0, '.');
                                break;
                            }
                        }
                    }
                    nextTarget = previousTarget;
                    previousTarget = nextTarget.parentTarget;
                }
                // After the loop, nextTarget is the root, whose class name targetByPath later
                // matches against the executor's targets.
                path.Insert(0, nextTarget.GetType().Name);
                return path.ToString();
            }
            catch
            {
                xLog.LogMethod(typeof(ITargetExtension));
                throw;
            }
        }

        /// <summary>
        /// Parses the forms made by ToPath and casts the result to T. A result that is not a T
        /// throws InvalidCastException.
        /// </summary>
        public static T ITargetFromPath<T>(this CustomEventExecutor eventExecutor, string Path) where T : class, ITarget
        {
            try
            {
                T target = default(T);

                if (Path.Equals("NULL"))
                {
                    target = default(T);
                }
                else
                    if (Path.First() == '(')
                {
                    // Splits only at the first ')', giving the type name and the value text.
                    var parts = Path.Substring(1).Split(new[] { ')' }, 2);
                    var typeName = parts[0];
                    var value = parts[1];
                    var type = Type.GetType(typeName);
                    if (type.Equals(typeof(Counter)))
                    {
                        // Counters are matched by Name in the game's counters; no match gives a
                        // target that holds null.
                        target = (T)(new ConstNullableValueTarget<Counter>(eventExecutor.game.Counters.FirstOrDefault((c) => c.Name.Equals(value)), eventExecutor.game) as ITarget);
                    }
                    else
                    if (type.Equals(typeof(Team)))
                    {
                        // The text after the type is either Path: plus a parent path, or a team
                        // index. An out-of-range index gives a null team through
                        // ElementAtOrDefault.
                        if (value.StartsWith("Path:"))
                        {
                            // Mirrors the ToPath branch for team targets with a parent: the value
                            // starts null, and the text after Path: is parsed recursively as a
                            // Target<Team> and attached as the parent.
                            var t = new ConstNullableValueTarget<Team>(null, eventExecutor.game);
                            t.setParentTarget(ITargetFromPath<Target<Team>>(eventExecutor, value.Substring("Path:".Length)));
                            target = (T)(t as ITarget);
                        }
                        else target = (T)(new ConstNullableValueTarget<Team>(eventExecutor.game.teams.ElementAtOrDefault(int.Parse(value)), eventExecutor.game) as ITarget);
                    }
                    else
                    {
                        object constValue;
                        // Enums are parsed by name and other types through Convert.ChangeType,
                        // e.g. 5 with Int32 becomes the int 5.
                        if (type.IsEnum)
                        {
                            constValue = Enum.Parse(type, value);
                        }
                        else
                        {
                            constValue = Convert.ChangeType(value, type);
                        }
                        // Builds ConstValueTarget<type> by reflection through its (value, Script)
                        // constructor, because the type is only known at run time.
                        target = (T)(typeof(ConstValueTarget<>).MakeGenericType(type).GetConstructor(new Type[] { type, typeof(Script) }).Invoke(new object[] { constValue, eventExecutor.game }));
                    }
                }
                else
                        if (Path.StartsWith("Path:"))
                {
                    // Splitting on both markers, with empty entries removed, leaves the path and
                    // the number, e.g. Path:X.yValue:2 gives X.y and 2.
                    var parts = Path.Split(new string[] { "Path:", "Value:" }, StringSplitOptions.RemoveEmptyEntries);
                    var pathToTarget = parts[0];
                    var value = parts[1];
                    var target2 = targetByPath(eventExecutor, pathToTarget);
                    // GetValueType on the found target gives the element type, because
                    // CustomIEnumerableTarget overrides it to return T instead of IEnumerable<T>.
                    // So the SelectedByTagTarget<T> built here takes a CustomIEnumerableTarget<T>,
                    // matching target2.
                    var valueTargetFromSelectedByTagTarget = typeof(SelectedByTagTarget<>).MakeGenericType(target2.GetValueType())
                        .GetConstructor(new Type[] { typeof(CustomIEnumerableTarget<>).MakeGenericType(target2.GetValueType()) })
                        .Invoke(new object[] { target2 }) as IValueAsTargetParam;
                    // Restores the number as the selection value that ToPath wrote.
                    valueTargetFromSelectedByTagTarget.Value = int.Parse(value);
                    target = (T)valueTargetFromSelectedByTagTarget;
                }
                else target = (T)targetByPath(eventExecutor, Path);
                return target;
            }
            catch
            {
                xLog.LogMethod(typeof(ITargetExtension));
                throw;
            }
        }

        /// <summary>
        /// Resolves a dotted path. The first segment picks the first executor target whose class
        /// name matches, and throws when none does. Each later segment reads the property of that
        /// name by reflection, e.g. PlayerTarget.team returns the team property of that
        /// PlayerTarget.
        /// </summary>
        private static ITarget targetByPath(this CustomEventExecutor eventExecutor, string Path)
        {
            try
            {
                var targetPath = Path.Split('.');
                var target = eventExecutor.targets.First((t) => t.GetType().Name == targetPath[0]);
                for (int i = 1; i < targetPath.Length; i++)
                {
                    target = target.GetType().GetProperty(targetPath[i]).GetValue(target) as ITarget;
                }
                return target;
            }
            catch
            {
                xLog.LogMethod(typeof(ITargetExtension));
                throw;
            }
        }

        /// <summary>
        /// The non-generic entry point, used when the caller casts the result itself, as
        /// ParameterTarget does.
        /// </summary>
        public static ITarget ITargetFromPath(this CustomEventExecutor eventExecutor, string Path)
        {
            try
            {
                return ITargetFromPath<ITarget>(eventExecutor, Path);
            }
            catch
            {
                xLog.LogMethod(typeof(ITargetExtension));
                throw;
            }
        }
    }

    /// <summary>
    /// A non-generic base for untyped access: GetValueType reports the resolved type, and value
    /// returns the result boxed.
    /// </summary>
    public abstract class Target : ITarget
    {
        /// <summary>
        /// Null for roots. A child target points to the target it was created from, and
        /// AsPathFromParent follows this link.
        /// </summary>
        public ITarget parentTarget { get; protected set; }
        public Script Game { get; protected set; }
        public abstract Type GetValueType();
        public abstract object value(Dictionary<string, object> inputs);
        protected Target()
        {

        }
    }
    public abstract class Target<T> : Target
    {
        /// <summary>
        /// Maps the input dictionary to a result. Only the constructors that take a resolve
        /// function set it.
        /// </summary>
        protected Func<Dictionary<string, object>, T> resolveFunction { get; set; }

        protected Target(Script game)
        {
            try
            {
                Game = game;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// parent?.Game lets the chained constructor run with a null parent, so the body can throw
        /// ArgumentNullException instead of a NullReferenceException.
        /// </summary>
        protected Target(ITarget parent) : this(parent?.Game)
        {
            try
            {
                if (parent == null) throw new ArgumentNullException("parent can not be null");
                parentTarget = parent;
                Game = parent.Game;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        protected Target(ITarget parent, Func<Dictionary<string, object>, T> resolve) : this(parent)
        {
            try
            {
                if (resolve == null) throw new ArgumentNullException("resolve can not be null");
                resolveFunction = resolve;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public Target(Script game, Func<Dictionary<string, object>, T> resolve) : this(game)
        {
            try
            {
                if (resolve == null) throw new ArgumentNullException("resolve can not be null");
                resolveFunction = resolve;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// Each call evaluates afresh. Children built from this target call it inside their own
        /// functions, so evaluating a deep target runs the whole chain; e.g. player.team calls the
        /// player's resolve and then reads its team.
        /// </summary>
        public T resolve(Dictionary<string, object> inputs)
        {
            try
            {
                return resolveFunction.Invoke(inputs);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public override Type GetValueType()
        {
            try
            {
                return typeof(T);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public override object value(Dictionary<string, object> inputs)
        {
            try
            {
                return resolve(inputs);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
    /// <summary>
    /// The result is nullable, so an absent player yields null instead of a default state.
    /// </summary>
    public sealed class PlayerStateTarget : Target<GameSet.PlayerState?>
    {
        public PlayerStateTarget(ITarget parent, Func<Dictionary<string, object>, GameSet.PlayerState?> resolve) : base(parent, resolve)
        {

        }
        public PlayerStateTarget(Func<Dictionary<string, object>, GameSet.PlayerState?> resolve) : this(null, resolve)
        {
        }
    }
    public abstract class CustomPlayerTarget : Target<GameSet>
    {
        /// <summary>
        /// Child targets are created on first access and cached, so every read returns the same
        /// instance; AsPathFromParent relies on this to find the property name.
        /// </summary>
        private PlayerStateTarget _state;
        private TagTarget _tag;
        private TeamTarget _team;
        private GameTarget _game;

        public CustomPlayerTarget(ITarget parent, Func<Dictionary<string, object>, GameSet> resolve) : base(parent, resolve)
        {

        }
        public CustomPlayerTarget(Script game, Func<Dictionary<string, object>, GameSet> resolve) : base(game, resolve)
        {

        }
        public PlayerStateTarget state
        {
            get
            {
                // Null propagation makes a null player resolve to a null state.
                return _state == null ? (_state = new PlayerStateTarget(this, (i) => resolve(i)?.playerState)) : _state;
            }
        }
        public TagTarget tag
        {
            get
            {
                return _tag == null ? (_tag = new TagTarget(this, (i) => resolve(i)?.Tag)) : _tag;
            }
        }
        public TeamTarget team
        {
            get
            {
                return _team == null ? (_team = new TeamTarget(this, (i) => resolve(i)?.team)) : _team;
            }
        }
        public GameTarget game
        {
            get
            {
                // The player's game is reached through its team's script; a null player gives
                // null.
                return _game == null ? (_game = new GameTarget(this, (i) => resolve(i)?.team.script)) : _game;
            }
        }
    }
    /// <summary>
    /// The four player-target classes share all their members. Their separate class names matter
    /// because paths start with the root's type name, and targetByPath matches on it.
    /// </summary>
    public sealed class PlayerTarget : CustomPlayerTarget
    {
        public PlayerTarget(ITarget parent, Func<Dictionary<string, object>, GameSet> resolve) : base(parent, resolve)
        {

        }
        public PlayerTarget(Script game, Func<Dictionary<string, object>, GameSet> resolve) : base(game, resolve)
        {

        }
    }
    public sealed class RivalTarget : CustomPlayerTarget
    {
        public RivalTarget(ITarget parent, Func<Dictionary<string, object>, GameSet> resolve) : base(parent, resolve)
        {

        }
        public RivalTarget(Script game, Func<Dictionary<string, object>, GameSet> resolve) : base(game, resolve)
        {

        }
    }
    public sealed class LeaderTarget : CustomPlayerTarget
    {
        public LeaderTarget(ITarget parent, Func<Dictionary<string, object>, GameSet> resolve) : base(parent, resolve)
        {

        }
        public LeaderTarget(Script game, Func<Dictionary<string, object>, GameSet> resolve) : base(game, resolve)
        {

        }
    }
    public sealed class PreviousLeaderTarget : CustomPlayerTarget
    {
        public PreviousLeaderTarget(ITarget parent, Func<Dictionary<string, object>, GameSet> resolve) : base(parent, resolve)
        {

        }
        public PreviousLeaderTarget(Script game, Func<Dictionary<string, object>, GameSet> resolve) : base(game, resolve)
        {

        }
    }
    public sealed class ZoneTarget : Target<Commands.EventsCommand.Zone?>
    {
        public ZoneTarget(ITarget parent, Func<Dictionary<string, object>, Commands.EventsCommand.Zone?> resolve) : base(parent, resolve)
        {

        }
        public ZoneTarget(Script game, Func<Dictionary<string, object>, Commands.EventsCommand.Zone?> resolve) : base(game, resolve)
        {

        }
    }
    /// <summary>
    /// Its resolve function is supplied by CustomIEnumerableTarget.random.
    /// </summary>
    public sealed class RandomTarget<T> : Target<T> where T : ITag
    {
        public RandomTarget(ITarget parent, Func<Dictionary<string, object>, T> resolve) : base(parent, resolve)
        {

        }
        public RandomTarget(Script game, Func<Dictionary<string, object>, T> resolve) : base(game, resolve)
        {

        }
    }
    /// <summary>
    /// A target that yields a sequence of tagged items, with count and random as derived child
    /// targets.
    /// </summary>
    public abstract class CustomIEnumerableTarget<T> : Target<IEnumerable<T>> where T : ITag
    {
        private NumericTarget _count;
        /// <summary>
        /// Static, so one generator is shared by all instances with the same T. The first access to
        /// random on any instance replaces it with a new Random.
        /// </summary>
        private static Random _rnd;
        private RandomTarget<T> _random;

        public CustomIEnumerableTarget(ITarget parent, Func<Dictionary<string, object>, IEnumerable<T>> resolve) : base(parent, resolve)
        {

        }
        public CustomIEnumerableTarget(Script game, Func<Dictionary<string, object>, IEnumerable<T>> resolve) : base(game, resolve)
        {

        }

        public NumericTarget count
        {
            get
            {
                // A null sequence gives a null count rather than zero.
                return _count == null ? (_count = new NumericTarget(this, (i) => resolve(i)?.Count())) : _count;
            }
        }
        public RandomTarget<T> random
        {
            get
            {
                if (_random == null)
                {
                    _rnd = new Random();
                    _random = new RandomTarget<T>(this, (inputs) =>
                    {
                        var items = resolve(inputs)?.ToList();
                        // The generator is read when the function runs, not when it is created. An
                        // empty or null sequence gives default(T); otherwise the index runs from 0
                        // to Count - 1, e.g. 0, 1 or 2 for three items.
                        return items == null || items.Count == 0 ? default(T) : items[_rnd.Next(items.Count)];
                    });
                }
                return _random;
            }
        }
        /// <summary>
        /// Reports the element type, not IEnumerable&lt;T&gt;; ITargetFromPath uses it to build
        /// SelectedByTagTarget&lt;T&gt; over this target.
        /// </summary>
        public override Type GetValueType()
        {
            try
            {
                return typeof(T);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
