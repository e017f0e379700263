/*
 * Lays out a script's rules as a left-to-right tree on a WPF canvas: events in the first column,
 * each event's actions in the second, and each action's enabled parameters in the third, joined by
 * connection curves with a dot at each end. A private TreeElement hierarchy mirrors the model
 * objects, keeps one ContentControl per node and subscribes to the model's change events. The tree
 * is rebuilt whenever Rules is set or the template is applied. Each change handler edits the tree
 * and then calls updateChildren, which clears the canvas and re-places every control column by
 * column, measuring each one to find where the next goes. MeasureOverride reports a size that
 * reaches the furthest child plus the right and bottom padding, and getWrapper picks the template
 * and choice list each parameter control shows.
 */
using static GALMEZO.Core.AUL;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Sounds;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Action = GALMEZO.Core.Scripts.Action;

namespace GALMEZO.Views.Controls
{
    /// <summary>
    /// Canvas that owns its own children: anything added to Children from outside is dropped on the
    /// next updateChildren, which clears the whole collection before redrawing.
    /// </summary>
    public class ScriptEventsCanvas : Canvas
    {
        /// <summary>
        /// Roots of the mirrored tree, one EventTreeElement per event, kept in the order the events
        /// were added; updateChildren stacks them top to bottom in this order.
        /// </summary>
        private List<TreeElement> tree = new List<TreeElement>();
        /// <summary>
        /// Distance below an element's top edge at which links attach, used for both ends of every
        /// link.
        /// </summary>
        private static readonly int VERTICAL_LINK_OFFSET = 47;
        /// <summary>
        /// Horizontal gap left between one column's right edge and the next column, which the
        /// connection curves span.
        /// </summary>
        private static readonly int LINK_WIDTH = 150;
        /// <summary>
        /// Extra vertical space added after each event's whole block before the next event starts.
        /// </summary>
        private static readonly int EVENT_MARGIN = 30;
        /// <summary>
        /// Guard against re-entry into updateChildren: while it is true, calls return at once and
        /// leave Children untouched. It is public and settable, so code that sets it to true holds
        /// off every relayout until it is cleared again.
        /// </summary>
        public bool IsUpdateRunning { get; set; }
        public bool IsAul { get; set; }
        /// <summary>
        /// Enum value arrays handed to parameter controls as choice lists; each is built once per
        /// canvas and the same instance is shared by every wrapper that uses it.
        /// </summary>
        private Array itemsSourceTeamColor = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TeamColor));
        private Array itemsSourceTeamColorFrequency = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TeamColorFrequency));
        private Array itemsSourceTimeBetweenShots = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TimeBetweenShots));
        private Array itemsSourceTimeRevival = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TimeRevival));
        private Array itemsSourceTimeShock = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TimeShock));
        private Array itemsSourceTimeUnbreakable = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TimeUnbreakable));
        /// <summary>
        /// Keeps only the first 16 TimeUnbreakable values, in the ascending underlying-value order
        /// that Enum.GetValues returns; if the enum has fewer than 16 members, all of them are
        /// kept. Only ActionGameSettings.paramTimeUnbreakable uses this shorter list, while
        /// ActionAULTryBeDamaged gets the full set.
        /// </summary>
        private Array itemsSourceTimeUnbreakableForGamesets = ((IEnumerable<GALMEZO.Core.Scripts.Team.TimeUnbreakable>)Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.TimeUnbreakable))).Take(16).ToArray();
        private Array itemsSourceHealthPoints = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.HealthPoints));
        private Array itemsSourceDamage = Enum.GetValues(typeof(GALMEZO.Core.Scripts.Team.Damage));
        private Array itemsSourceSoundEventType = Enum.GetValues(typeof(Sound.EventType));
        private Array itemsSourceIrPower = Enum.GetValues(typeof(IrPower));
        private Array itemsSourceBrightness = Enum.GetValues(typeof(Brightness));
        private Array itemsSourceOutputStates = Enum.GetValues(typeof(OutputStates));
        private Array itemsSourceSoundVolume = Enum.GetValues(typeof(SoundVolume));
        private Array itemsSourceActionPlaySoundType = Enum.GetValues(typeof(ActionPlaySound.SoundType));
        private Array itemsSourceActionPlaySoundVolume = Enum.GetValues(typeof(ActionPlaySound.Volume));
        /// <summary>
        /// Defaults to null, which leaves the canvas empty. Changes are handled in
        /// OnPropertyChanged, which moves the EventsChangedEvent subscription and rebuilds the
        /// tree.
        /// </summary>
        public static readonly DependencyProperty RulesProperty = DependencyProperty.Register("Rules", typeof(IRules), typeof(ScriptEventsCanvas), new PropertyMetadata(null));
        public IRules Rules
        {
            get
            {
                return (IRules)GetValue(RulesProperty);
            }
            set { SetValue(RulesProperty, value); }
        }

        /// <summary>
        /// Left and Top set where the first event is placed in updateChildren; Right and Bottom are
        /// added to the measured size in MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(ScriptEventsCanvas), new PropertyMetadata(new Thickness(0)));
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Rebuilds the tree from the current Rules and redraws it. creatTree releases existing
        /// nodes first, so running this as well as a Rules change does not stack duplicate handlers
        /// on the model.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            creatTree();
            updateChildren();
        }

        /// <summary>
        /// Finds where the control for a model object (an event, action or parameter) was placed;
        /// see the private overload for the search order and the not-found result.
        /// </summary>
        public Rect getRectOf(object data)
        {
            return getRectOf(data, tree);
        }

        /// <summary>
        /// Grows from MinWidth/MinHeight to cover the right and bottom edge of every child, then
        /// adds the right and bottom padding. Example: a child at left 690 that is 120 wide and a
        /// Padding.Right of 10 give a width of 820, unless MinWidth is larger.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = new Size(MinWidth, MinHeight);

            foreach (UIElement child in Children)
            {
                double x = GetLeft(child);
                double y = GetTop(child);
                // Children with no Canvas.Left or Canvas.Top return NaN; counting them as 0
                // matches where Canvas draws them.
                x = Double.IsNaN(x) ? 0 : x;
                y = Double.IsNaN(y) ? 0 : y;

                // Measured again here with the canvas's own constraint, even though updateChildren
                // already measured each control with unlimited space, so DesiredSize now reflects
                // this constraint.
                child.Measure(constraint);

                Size childSize = child.DesiredSize;
                if (!Double.IsNaN(childSize.Width) && !Double.IsNaN(childSize.Height))
                {
                    size.Width = Math.Max(size.Width, x + childSize.Width);
                    size.Height = Math.Max(size.Height, y + childSize.Height);
                }
            }
            // Left and Top padding are already part of the children's positions, so only the far
            // sides are added here.
            size.Width += Padding.Right;
            size.Height += Padding.Bottom;
            return size;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == RulesProperty)
            {
                // Only the old Rules is unhooked here; creatTree hooks the new value.
                if (e.OldValue is IRules oldRules)
                    oldRules.EventsChangedEvent -= Script_EventsChangedEvent;
                creatTree();
                updateChildren();
            }
        }

        /// <summary>
        /// Redraws the whole canvas from the tree. Each event goes at the current row, its actions
        /// stack down the next column, and each action's parameters stack down the third column.
        /// Example with Padding 0, an event 200 wide and 100 high, and action controls 180 wide and
        /// 60 high: actions start at x 350 and parameters at x 680. If the first action has three
        /// 50-high parameters, the second action starts at y 150, and the next event starts at
        /// max(210, 100) + 30 = 240.
        /// </summary>
        internal virtual void updateChildren()
        {
            if (IsUpdateRunning)
                return;
            IsUpdateRunning = true;

            // Clear removes the previous links and dots and detaches the tree's controls, so the
            // same ContentControl instances can be added again without already having a parent.
            Children.Clear();

            double xPos = Padding.Left;
            double yPos = Padding.Top;

            if (Rules != null)
            {
                foreach (TreeElement eventElement in tree)
                {
                    // Draw event
                    SetTop(eventElement.control, yPos);
                    SetLeft(eventElement.control, xPos);
                    Children.Add(eventElement.control);
                    // Measuring right after adding gives a DesiredSize now instead of after the
                    // next layout pass; the next column and the rows below are placed from it.
                    eventElement.control.Measure(new Size(Double.MaxValue, Double.MaxValue));

                    // Draw his actions
                    double yPosActions = yPos;
                    // The action column starts one LINK_WIDTH gap to the right of this event's
                    // measured width.
                    double xPosActions = xPos + eventElement.control.DesiredSize.Width + LINK_WIDTH;
                    foreach (TreeElement actionElement in eventElement.children)
                    {
                        // Draw action
                        SetTop(actionElement.control, yPosActions);
                        SetLeft(actionElement.control, xPosActions);
                        Children.Add(actionElement.control);
                        actionElement.control.Measure(new Size(Double.MaxValue, Double.MaxValue));

                        // The link runs from the event's right edge to the action's left edge,
                        // each end VERTICAL_LINK_OFFSET below that control's top. Only the first
                        // action's link is horizontal; the rest slope down to later rows.
                        addLink(new Point(xPos + eventElement.control.DesiredSize.Width,
                            yPos + VERTICAL_LINK_OFFSET),
                            new Point(xPosActions, yPosActions + VERTICAL_LINK_OFFSET));

                        // Draw parameters
                        double yPosParameters = yPosActions;
                        double xPosParameters = xPosActions + actionElement.control.DesiredSize.Width + LINK_WIDTH;
                        foreach (TreeElement parameterElement in actionElement.children)
                        {
                            // Draw parameter
                            SetTop(parameterElement.control, yPosParameters);
                            SetLeft(parameterElement.control, xPosParameters);
                            Children.Add(parameterElement.control);
                            parameterElement.control.Measure(new Size(Double.MaxValue, Double.MaxValue));

                            addLink(new Point(xPosActions + actionElement.control.DesiredSize.Width,
                                yPosActions + VERTICAL_LINK_OFFSET),
                                new Point(xPosParameters, yPosParameters + VERTICAL_LINK_OFFSET));
                            // Parameters stack directly under one another with no margin between
                            // them.
                            yPosParameters += parameterElement.control.DesiredSize.Height;
                        }
                        // The next action starts below whichever is lower: the bottom of this
                        // action's parameter stack or the bottom of the action control itself.
                        // With no enabled parameters, only the action's height counts.
                        yPosActions = Math.Max(yPosParameters, yPosActions + actionElement.control.DesiredSize.Height);
                    }
                    // The same rule one level up: the next event starts below the lower of its
                    // actions' block and the event control, plus EVENT_MARGIN.
                    yPos = Math.Max(yPosActions,
                        yPos + eventElement.control.DesiredSize.Height) + EVENT_MARGIN;
                }
            }
            // Cleared only on the normal path through the method.
            IsUpdateRunning = false;
        }

        /// <summary>
        /// Adds a connection curve between two canvas points plus a 5-unit dot centred on each end.
        /// Callers place the elements, and the link is drawn on top of or under them according to
        /// the order in which it is added to Children.
        /// </summary>
        internal virtual StackPanel addLink(Point start, Point end)
        {
            ConnectionCurve connectionCurve = new ConnectionCurve();
            connectionCurve.startPoint = start;
            connectionCurve.endPoint = end;
            // Both tangent points share the horizontal midpoint, one at the start's height and one
            // at the end's. For example, start (200, 47) and end (350, 107) give tangents (275,
            // 47) and (275, 107).
            connectionCurve.firstTangentPoint = new Point((connectionCurve.startPoint.X + connectionCurve.endPoint.X) / 2, connectionCurve.startPoint.Y);
            connectionCurve.secondTangentPoint = new Point((connectionCurve.startPoint.X + connectionCurve.endPoint.X) / 2, connectionCurve.endPoint.Y);
            Children.Add(connectionCurve);

            Ellipse circle = new Ellipse();
            circle.Fill = new SolidColorBrush(Color.FromRgb(0xad, 0xad, 0xad));
            circle.Width = circle.Height = 5;
            // Offsetting by half the 5-unit diameter centres the dot on the point.
            SetLeft(circle, start.X - 2.5);
            SetTop(circle, start.Y - 2.5);
            Children.Add(circle);

            circle = new Ellipse();
            circle.Fill = new SolidColorBrush(Color.FromRgb(0xad, 0xad, 0xad));
            circle.Width = circle.Height = 5;
            SetLeft(circle, end.X - 2.5);
            SetTop(circle, end.Y - 2.5);
            Children.Add(circle);

            return null;
        }

        /// <summary>
        /// Depth-first search: each element is tested before its own children, so an event is found
        /// before its actions and an action before its parameters. Returns Rect.Empty when nothing
        /// matches.
        /// </summary>
        private Rect getRectOf(object data, IEnumerable<TreeElement> list)
        {
            foreach (TreeElement element in list)
            {
                // Compared with the model object's Equals, so the first element in search order
                // that counts as equal wins.
                if (element.data.Equals(data))
                {
                    // ActualWidth and ActualHeight stay 0 until a layout pass has run, but a
                    // zero-sized Rect is still not Rect.Empty, so the match is still reported and
                    // the search stops.
                    return new Rect(GetLeft(element.control), GetTop(element.control), element.control.ActualWidth, element.control.ActualHeight);
                }
                Rect result = getRectOf(data, element.children);
                if (!result.IsEmpty)
                    return result;
            }
            return Rect.Empty;
        }

        /// <summary>
        /// One node of the mirrored tree, pairing a model object (data) with the ContentControl
        /// that shows it. The plain class is used as-is for parameter nodes, which have no children
        /// and no subscriptions.
        /// </summary>
        private class TreeElement
        {
            public ScriptEventsCanvas canvas { get; protected set; }
            public List<TreeElement> children { get; protected set; } = new List<TreeElement>();
            public Object data { get; protected set; }
            public ContentControl control { get; set; }

            public TreeElement(ScriptEventsCanvas canvas, Object data)
            {
                this.canvas = canvas;
                this.data = data;
            }

            /// <summary>
            /// Releases every descendant so that subclasses can detach their model event handlers
            /// before the node is dropped.
            /// </summary>
            public virtual void release() => children.ForEach(c => c.release());
        }

        /// <summary>
        /// Node for one event executor; its children are one ActionTreeElement per action, built in
        /// the order of eventExecutor.actions.
        /// </summary>
        private class EventTreeElement : TreeElement
        {
            public EventTreeElement(ScriptEventsCanvas canvas, CustomEventExecutor eventExecutor) : base(canvas, eventExecutor)
            {
                // These subscriptions keep the node attached to the executor until release removes
                // them, so a node dropped without release keeps receiving its events.
                eventExecutor.ActionsChangedEvent += EventExecutor_ActionsChangedEvent;
                eventExecutor.ClausesChangedEvent += EventExecutor_ClausesChangedEvent;

                control = new ContentControl();
                control.Content = eventExecutor;
                control.SizeChanged += canvas.Control_SizeChanged;

                foreach (Action action in eventExecutor.actions)
                    addAction(action);
            }

            /// <summary>
            /// Detaches from the executor first and then releases the action nodes beneath it.
            /// </summary>
            public override void release()
            {
                (data as CustomEventExecutor).ActionsChangedEvent -= EventExecutor_ActionsChangedEvent;
                (data as CustomEventExecutor).ClausesChangedEvent -= EventExecutor_ClausesChangedEvent;
                base.release();
            }

            protected void addAction(Action action)
            {
                children.Add(new ActionTreeElement(canvas, action));
            }

            /// <summary>
            /// Added actions are appended after the existing ones, so they are drawn at the bottom
            /// of this event's column whatever their position in the model. Removed actions are
            /// matched with Contains against each node's data.
            /// </summary>
            private void EventExecutor_ActionsChangedEvent(CustomEventExecutor sender, Action[] actions, bool isAdded)
            {
                if (isAdded)
                {
                    foreach (Action action in actions)
                        addAction(action);
                }
                else
                {
                    // Release runs before removal so that each removed action node detaches from
                    // its action's ParameterStateChanged.
                    children.FindAll(c => actions.Contains(c.data)).ForEach(c => c.release());
                    children.RemoveAll(c => actions.Contains(c.data));
                }
                canvas.updateChildren();
            }

            /// <summary>
            /// Clauses are not tree nodes, so a clause change only triggers a redraw; this keeps
            /// the canvas in step if the event control's size changes with its clauses.
            /// </summary>
            private void EventExecutor_ClausesChangedEvent(CustomEventExecutor sender, IClause[] clauses, bool isAdded)
            {
                canvas.updateChildren();
            }
        }

        /// <summary>
        /// Content object for a parameter's control: the display name, the model parameter, the
        /// template to show it with, an optional list of choices, and whether the value is shown as
        /// a time.
        /// </summary>
        public class ParameterWrapper
        {
            public string name { get; set; }
            public Parameter parameter { get; set; }
            public DataTemplate contentTemplate { get; set; }
            public IEnumerable itemsSource { get; set; }
            public bool ShowAsTime { get; set; }
        }

        /// <summary>
        /// Chooses how one parameter of an action is shown. It starts from the default template
        /// with no choice list and no time flag, then overrides them from a fixed table keyed first
        /// on the shared delay and repeat parameters and then on the action's type. TryFindResource
        /// returns null when a key is not found, so any template here can be null.
        /// </summary>
        internal ParameterWrapper getWrapper(Action action, Parameter parameter)
        {
            // The display name comes from the shared ScriptParameterConverter, not from the
            // dictionary key the parameter is stored under.
            string name = (string)scriptParameterConverter.Convert(parameter, typeof(string), null, null);
            DataTemplate template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper"); // Default
            IEnumerable itemsSource = null;
            bool showAsTime = false;
            // Delay and repeat are checked before the action type, so they get the integer
            // template for every action type; only delay is also flagged to show as a time.
            if (parameter == action.paramDelay)
            {
                template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                showAsTime = true;
            }
            else if (parameter == action.paramRepeat)
            {
                template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
            }
            else if (action is ActionAddRating)
            {
                ActionAddRating actionInst = action as ActionAddRating;
                if (parameter == actionInst.paramValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionChangeTeam)
            {
                ActionChangeTeam actionInst = action as ActionChangeTeam;
                if (parameter == actionInst.paramTeam)
                {
                    // Team and killer parameters share the target template.
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Target");
                }
            }
            else if (action is ActionGameSettings)
            {
                ActionGameSettings actionInst = action as ActionGameSettings;
                if (parameter == actionInst.paramColor)
                {
                    // The colour, damaged and death colour parameters all share one array
                    // instance, and so do the three frequency parameters.
                    itemsSource = itemsSourceTeamColor;
                }
                else if (parameter == actionInst.paramColorFrequency)
                {
                    itemsSource = itemsSourceTeamColorFrequency;
                }
                else if (parameter == actionInst.paramColorDamaged)
                {
                    itemsSource = itemsSourceTeamColor;
                }
                else if (parameter == actionInst.paramColorDamagedFrequency)
                {
                    itemsSource = itemsSourceTeamColorFrequency;
                }
                else if (parameter == actionInst.paramColorDeath)
                {
                    itemsSource = itemsSourceTeamColor;
                }
                else if (parameter == actionInst.paramColorDeathFrequency)
                {
                    itemsSource = itemsSourceTeamColorFrequency;
                }
                else if (parameter == actionInst.paramTimeUnbreakable)
                {
                    // Uses the list cut to the first 16 values, not the full TimeUnbreakable set.
                    itemsSource = itemsSourceTimeUnbreakableForGamesets;
                }
                else if (parameter == actionInst.paramTimeBetweenShots)
                {
                    itemsSource = itemsSourceTimeBetweenShots;
                }
                else if (parameter == actionInst.paramHealthPoints)
                {
                    itemsSource = itemsSourceHealthPoints;
                }
                else if (parameter == actionInst.paramTimeRevival)
                {
                    itemsSource = itemsSourceTimeRevival;
                }
                else if (parameter == actionInst.paramTimeShock)
                {
                    itemsSource = itemsSourceTimeShock;
                }
                else if (parameter == actionInst.paramDamageFromEnemyLeft)
                {
                    itemsSource = itemsSourceDamage;
                }
                else if (parameter == actionInst.paramDamageFromEnemyRight)
                {
                    itemsSource = itemsSourceDamage;
                }
                else if (parameter == actionInst.paramDamageFromEnemyBack)
                {
                    itemsSource = itemsSourceDamage;
                }
                else if (parameter == actionInst.paramDamageFromEnemyBlaster)
                {
                    itemsSource = itemsSourceDamage;
                }
            }
            else if (action is ActionRoundStart)
            {
                ActionRoundStart actionInst = action as ActionRoundStart;
                if (parameter == actionInst.paramSoundNumber)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionRoundStop)
            {
                ActionRoundStop actionInst = action as ActionRoundStop;
                if (parameter == actionInst.paramSoundNumber)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionStopGame)
            {
                ActionStopGame actionInst = action as ActionStopGame;
                if (parameter == actionInst.paramColor)
                {
                    itemsSource = itemsSourceTeamColor;
                }
                else if (parameter == actionInst.paramColorFrequency)
                {
                    itemsSource = itemsSourceTeamColorFrequency;
                }
                else if (parameter == actionInst.paramGlowTime)
                {
                    // The glow time uses the same integer-plus-time display as delay.
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                    showAsTime = true;
                }
            }
            else if (action is ActionAULSendIrData)
            {
                ActionAULSendIrData actionInst = action as ActionAULSendIrData;
                if (parameter == actionInst.paramIrPower)
                {
                    itemsSource = itemsSourceIrPower;
                }
            }
            else if (action is ActionAULSettings)
            {
                ActionAULSettings actionInst = action as ActionAULSettings;
                if (parameter == actionInst.paramRGBColor)
                {
                    itemsSource = itemsSourceTeamColor;
                }
                else if (parameter == actionInst.paramRGBBrightness)
                {
                    itemsSource = itemsSourceBrightness;
                }
                else if (parameter == actionInst.paramRGBFrequency)
                {
                    itemsSource = itemsSourceTeamColorFrequency;
                }
                else if (parameter == actionInst.paramFirstOutputState)
                {
                    itemsSource = itemsSourceOutputStates;
                }
                else if (parameter == actionInst.paramSecondOutputState)
                {
                    itemsSource = itemsSourceOutputStates;
                }
                else if (parameter == actionInst.paramThirdOutputState)
                {
                    itemsSource = itemsSourceOutputStates;
                }
                else if (parameter == actionInst.paramFourthOutputState)
                {
                    itemsSource = itemsSourceOutputStates;
                }
                else if (parameter == actionInst.paramSound)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
                else if (parameter == actionInst.paramSoundVolume)
                {
                    itemsSource = itemsSourceSoundVolume;
                }
            }
            else if (action is ActionAULTryBeDamaged)
            {
                ActionAULTryBeDamaged actionInst = action as ActionAULTryBeDamaged;
                if (parameter == actionInst.paramDamage)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
                else if (parameter == actionInst.paramTimeUnbreakable)
                {
                    itemsSource = itemsSourceTimeUnbreakable;
                }
                else if (parameter == actionInst.paramKiller)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Target");
                }
            }
            else if (action is ActionAULRestoreHealth)
            {
                ActionAULRestoreHealth actionInst = action as ActionAULRestoreHealth;
                if (parameter == actionInst.paramValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionPlaySound)
            {
                ActionPlaySound actionInst = action as ActionPlaySound;
                if (parameter == actionInst.paramSoundType)
                {
                    itemsSource = itemsSourceActionPlaySoundType;
                }
                else if (parameter == actionInst.paramVolume)
                {
                    itemsSource = itemsSourceActionPlaySoundVolume;
                }
                else if (parameter == actionInst.paramSound)
                {
                    // Only the sound-file parameter of ActionPlaySound uses the SoundFile
                    // template.
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.SoundFile");
                }
            }
            else if (action is ActionEnergizerSetValue)
            {
                ActionEnergizerSetValue actionInst = action as ActionEnergizerSetValue;
                if (parameter == actionInst.paramScaleValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionEnergizerAddValue)
            {
                ActionEnergizerAddValue actionInst = action as ActionEnergizerAddValue;
                if (parameter == actionInst.paramAddValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionSetTag)
            {
                ActionSetTag actionInst = action as ActionSetTag;
                if (parameter == actionInst.paramTag)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionSetTagRandomOrder)
            {
            }
            else if (action is ActionCounterSetValue)
            {
                ActionCounterSetValue actionInst = action as ActionCounterSetValue;
                if (parameter == actionInst.paramCounter)
                {
                    // Every counter action shows its counter parameter with the Counter template.
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Counter");
                }
                else if(parameter == actionInst.paramValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionCounterAddValue)
            {
                ActionCounterAddValue actionInst = action as ActionCounterAddValue;
                if (parameter == actionInst.paramCounter)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Counter");
                }
                else if (parameter == actionInst.paramValue)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Integer");
                }
            }
            else if (action is ActionCounterRun)
            {
                ActionCounterRun actionInst = action as ActionCounterRun;
                if (parameter == actionInst.paramCounter)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Counter");
                }
            }
            else if (action is ActionCounterStop)
            {
                ActionCounterStop actionInst = action as ActionCounterStop;
                if (parameter == actionInst.paramCounter)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Counter");
                }
            }
            else if (action is ActionCounterSwitch)
            {
                ActionCounterSwitch actionInst = action as ActionCounterSwitch;
                if (parameter == actionInst.paramCounter)
                {
                    template = (DataTemplate)TryFindResource("ScriptEventsCanvas.ParameterWrapper.Counter");
                }
            }
            // The template is also copied onto the ContentControl by createParameterTreeElement,
            // so the wrapper and the control both carry it.
            return new ParameterWrapper { name = name, parameter = parameter, contentTemplate = template, itemsSource = itemsSource, ShowAsTime = showAsTime };
        }

        /// <summary>
        /// Releases and discards every existing node, then rebuilds one EventTreeElement per event
        /// in Rules.events. It does not redraw, so callers follow it with updateChildren.
        /// </summary>
        private void creatTree()
        {
            tree.ForEach(e => e.release());
            tree.Clear();
            if (Rules != null)
            {
                // Removing before adding keeps exactly one subscription when creatTree runs more
                // than once for the same Rules, for example from both OnApplyTemplate and a Rules
                // change.
                Rules.EventsChangedEvent -= Script_EventsChangedEvent;
                Rules.EventsChangedEvent += Script_EventsChangedEvent;
                foreach (CustomEventExecutor eventExecutor in Rules.events)
                {
                    addEvent(eventExecutor);
                }
            }
        }

        /// <summary>
        /// Building the EventTreeElement also builds and subscribes its whole action and parameter
        /// subtree.
        /// </summary>
        private void addEvent(CustomEventExecutor eventExecutor)
        {
            tree.Add(new EventTreeElement(this, eventExecutor));
        }

        /// <summary>
        /// Keeps the root list in step with Rules.events, then redraws. New events are appended at
        /// the bottom; removed events are matched with Contains against each node's data.
        /// </summary>
        private void Script_EventsChangedEvent(IRules sender, CustomEventExecutor[] events, bool isAdded)
        {
            if (isAdded)
            {
                foreach (CustomEventExecutor eventExecutor in events)
                {
                    addEvent(eventExecutor);
                }
            }
            else
            {
                // Each removed event node is released before removal so that it and its action
                // nodes detach from the model.
                tree.FindAll(e => events.Contains(e.data)).ForEach(e => e.release());
                tree.RemoveAll(e => events.Contains(e.data));
            }
            updateChildren();
        }

        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shared by every canvas instance; it is only used to turn a parameter into its display
        /// name.
        /// </summary>
        private static ScriptParameterConverter scriptParameterConverter = new ScriptParameterConverter();
        /// <summary>
        /// Node for one action; its children are parameter nodes, one per enabled parameter. It
        /// reacts to parameters being enabled or disabled.
        /// </summary>
        private class ActionTreeElement : TreeElement
        {
            public ActionTreeElement(ScriptEventsCanvas canvas, Action action) : base(canvas, action)
            {
                action.ParameterStateChanged += Action_ParameterStateChanged;

                control = new ContentControl();
                control.Content = action;
                control.SizeChanged += canvas.Control_SizeChanged;

                // Add parameters
                foreach (KeyValuePair<string, Parameter> parameter in action.parameters.OrderBy(d => d.Value.order))
                {
                    if (parameter.Value.isEnabled)
                        createParameterTreeElement(parameter.Value);
                }
            }

            /// <summary>
            /// Detaches this node from the action's ParameterStateChanged so that later state
            /// changes no longer reach the canvas.
            /// </summary>
            public override void release() => (data as Action).ParameterStateChanged -= Action_ParameterStateChanged;

            /// <summary>
            /// Parameter nodes are plain TreeElements whose control shows a ParameterWrapper. The
            /// wrapper comes from the canvas because getWrapper looks up templates as resources of
            /// the canvas.
            /// </summary>
            protected void createParameterTreeElement(Parameter parameter)
            {
                TreeElement parameterTreeElement = new TreeElement(canvas, parameter);
                parameterTreeElement.control = new ContentControl();
                parameterTreeElement.control.SizeChanged += canvas.Control_SizeChanged;
                ParameterWrapper parameterWrapper = canvas.getWrapper((data as Core.Scripts.Action), parameter);
                parameterTreeElement.control.Content = parameterWrapper;
                parameterTreeElement.control.ContentTemplate = parameterWrapper.contentTemplate;

                children.Add(parameterTreeElement);
            }

            /// <summary>
            /// A newly enabled parameter is appended at the bottom of this action's stack, not at
            /// its order position; that order is only restored when the tree is rebuilt. Either way
            /// the canvas is redrawn.
            /// </summary>
            private void Action_ParameterStateChanged(Action sender, Parameter parameter)
            {
                if (parameter.isEnabled)
                {
                    createParameterTreeElement(parameter);
                }
                else
                {
                    // Matched with == against each node's data. If no node matches, FirstOrDefault
                    // gives null and the Remove call changes nothing.
                    TreeElement parameterTreeElement = children.FirstOrDefault(c => c.data == parameter);
                    children.Remove(parameterTreeElement);
                }
                canvas.updateChildren();
            }
        }
    }
}
