/*
 * Builds a new clause when the left mouse button is released over a target item in a drop-down,
 * adds it to the bound event executor and closes the drop-down. The mouse handler walks up the
 * visual tree from the element hit to find a ContentPresenter whose content is a target.
 * TryCreateClause then picks a generic clause type and a default second operand from the target's
 * value type, and fills both operands through reflection. A target of an unrecognized type
 * produces no clause, and the drop-down stays open.
 */
using static GALMEZO.Core.AUL;
using static GALMEZO.Core.Commands.EventsCommand;
using static GALMEZO.Core.Devices.GameSet;
using GALMEZO.Core.Scripts;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace GALMEZO.Views.Controls
{
    public class AddNewClauseBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty EventExecutorProperty =
            DependencyProperty.Register(nameof(EventExecutor), typeof(CustomEventExecutor), typeof(AddNewClauseBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty DropDownButtonProperty =
            DependencyProperty.Register(nameof(DropDownButton), typeof(DropDownButton), typeof(AddNewClauseBehavior), new PropertyMetadata(null));

        [Category("Galmezo"), DisplayName("EventExecutor")]
        public CustomEventExecutor EventExecutor
        {
            get { return (CustomEventExecutor)GetValue(EventExecutorProperty); }
            set { SetValue(EventExecutorProperty, value); }
        }

        [Category("Galmezo"), DisplayName("Drop Down Button")]
        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }    

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Climbs from the element actually clicked through its visual ancestors, so a click on
            // any nested part of an item template still reaches the ContentPresenter that holds
            // the target; the loop ends at the tree root when nothing matches.
            for (DependencyObject current = e.OriginalSource as DependencyObject; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if ((current as ContentPresenter)?.Content is GALMEZO.Core.Scripts.ITarget)
                {
                    GALMEZO.Core.Scripts.ITarget newValue = (current as ContentPresenter)?.Content as GALMEZO.Core.Scripts.ITarget;
                    IClause clause = TryCreateClause(newValue);
                    // For an unsupported target type the search stops without adding anything, and
                    // the drop-down is left open.
                    if (clause == null) break;
                    EventExecutor?.addClause(clause);
                    DropDownButton.IsOpen = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Maps the target's value type to a clause type and a default second operand. Targets over
        /// nullable structs (double, PlayerState, Inputs, InputState, Zone) use Clause&lt;T&gt;
        /// over the underlying struct with a constant default, while Counter and Team targets use
        /// ClauseNullable&lt;T&gt;. Example: a Target&lt;double?&gt; yields a Clause&lt;double&gt;
        /// compared against the constant 0. Returns null when no branch matches. EventExecutor must
        /// be set, because its game is passed to each constant.
        /// </summary>
        private IClause TryCreateClause(ITarget newValue)
        {
            Type clauseType = null;
            Type argType = null;
            ITarget secondArgument = null;
            if (newValue is GALMEZO.Core.Scripts.Target<double?>)
            {
                clauseType = typeof(Clause<>);
                argType = typeof(double);
                secondArgument = new ConstValueTarget<double>(0,EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<PlayerState?>)
            {
                clauseType = typeof(Clause<>);
                argType = typeof(PlayerState);
                secondArgument = new ConstValueTarget<PlayerState>(PlayerState.Normal, EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<Inputs?>)
            {
                clauseType = typeof(Clause<>);
                argType = typeof(Inputs);
                secondArgument = new ConstValueTarget<Inputs>(Inputs.First, EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<InputState?>)
            {
                clauseType = typeof(Clause<>);
                argType = typeof(InputState);
                secondArgument = new ConstValueTarget<InputState>(InputState.Low, EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<Zone?>)
            {
                clauseType = typeof(Clause<>);
                argType = typeof(Zone);
                secondArgument = new ConstValueTarget<Zone>(Zone.Left, EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<GALMEZO.Core.Scripts.Counter>)
            {
                clauseType = typeof(ClauseNullable<>);
                argType = typeof(GALMEZO.Core.Scripts.Counter);
                // The counter default is null, so the second operand starts unset.
                secondArgument = new ConstNullableValueTarget<GALMEZO.Core.Scripts.Counter>(null, EventExecutor.game);
            }
            else if (newValue is GALMEZO.Core.Scripts.Target<GALMEZO.Core.Scripts.Team>)
            {
                clauseType = typeof(ClauseNullable<>);
                argType = typeof(GALMEZO.Core.Scripts.Team);
                // The team default is the game's first team; LINQ First throws when the sequence
                // is empty.
                secondArgument = new ConstNullableValueTarget<GALMEZO.Core.Scripts.Team>(EventExecutor.game.teams.First(), EventExecutor.game);
            }
            if (argType == null)
                return null;
            // Closes the open generic over the chosen argument type, e.g. Clause<> with double
            // gives Clause<double>, then invokes its constructor; this relies on a public
            // constructor whose single parameter is a CustomEventExecutor.
            var genericType = clauseType.MakeGenericType(argType);
            var clause = (IClause)genericType.GetConstructor(new Type[] {typeof(CustomEventExecutor) }).Invoke(new object[] {EventExecutor });
            // Both operands are assigned by property name through reflection, so each clause type
            // needs public settable properties named firstArgument and secondArgument.
            genericType.GetProperty("firstArgument").SetValue(clause, newValue);
            genericType.GetProperty("secondArgument").SetValue(clause, secondArgument);
            return clause;
        }
    }
}
