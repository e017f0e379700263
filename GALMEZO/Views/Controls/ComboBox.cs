/*
 * Extends the WPF combo box into a command source that runs its Command whenever the selection
 * changes. Setting Command subscribes to the command's CanExecuteChanged through
 * CanExecuteChangedEventManager and recomputes a private CanExecute flag. That flag is folded into
 * IsEnabledCore, so a command that cannot run disables the whole control. OnSelectionChanged and
 * UpdateCanExecute apply the same rule for routed commands: when CommandTarget is null, the
 * control itself is the target. With no command set, the flag stays true and the control behaves
 * like a plain combo box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALMEZO.Views.Controls
{
    public class ComboBox : System.Windows.Controls.ComboBox, ICommandSource
    {
        #region DependencyProperty

        /// <summary>
        /// Template for the drop-down toggle part, defaulting to null. Nothing in this class reads
        /// it, so it only has an effect through a style or control template that binds to it.
        /// </summary>
        public static readonly DependencyProperty DropDownToggleItemTemplateProperty =
            DependencyProperty.Register("DropDownToggleItemTemplate",
                                        typeof(DataTemplate),
                                        typeof(ComboBox),
                                        new PropertyMetadata(null));

        #endregion

        #region Private Fields

        /// <summary>
        /// Starts true so the control is enabled before any command is set. Only the CanExecute
        /// setter changes it.
        /// </summary>
        private bool _canExecute = true;

        #endregion

        #region Public Properties

        public DataTemplate DropDownToggleItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(DropDownToggleItemTemplateProperty);
            }
            set
            {
                this.SetValue(DropDownToggleItemTemplateProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The change callback keeps the CanExecuteChanged subscription in step with whatever
        /// command is currently set.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                                        typeof(ICommand),
                                        typeof(ComboBox),
                                        new FrameworkPropertyMetadata((ICommand)null, new System.Windows.PropertyChangedCallback(ComboBox.OnCommandChanged)));

        [System.ComponentModel.Bindable(true)]
        public ICommand Command
        {
            get
            {
                return (ICommand)this.GetValue(ComboBox.CommandProperty);
            }
            set
            {
                this.SetValue(ComboBox.CommandProperty, value);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// WPF calls this after the new Command value is already stored. Inside the instance
        /// handler, this.Command therefore returns the new command, not the old one.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBox)d).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        /// <summary>
        /// Unhooks the old command first, then hooks the new one. Both steps call UpdateCanExecute,
        /// and since Command already holds the new value, each recomputation reflects the new
        /// command. When the new value is null, only the unhook runs, and the flag falls back to
        /// true.
        /// </summary>
        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                this.UnhookCommand(oldCommand);
            }
            if (newCommand != null)
            {
                this.HookCommand(newCommand);
            }
        }

        private void UnhookCommand(ICommand command)
        {
            CanExecuteChangedEventManager.RemoveHandler(command, new System.EventHandler<System.EventArgs>(this.OnCanExecuteChanged));
            this.UpdateCanExecute();
        }

        private void HookCommand(ICommand command)
        {
            // Going through the weak event manager means the command's event list does not keep
            // this control alive.
            CanExecuteChangedEventManager.AddHandler(command, new System.EventHandler<System.EventArgs>(this.OnCanExecuteChanged));
            this.UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            this.UpdateCanExecute();
        }

        /// <summary>
        /// Asks the current command whether it can run with the current parameter. For example, a
        /// RoutedCommand with no CommandTarget is queried with this control as the target, so
        /// command bindings on this control or its ancestors decide. A plain ICommand receives only
        /// the parameter.
        /// </summary>
        private void UpdateCanExecute()
        {
            if (this.Command != null)
            {
                object parameter = this.CommandParameter;
                IInputElement target = this.CommandTarget;
                RoutedCommand routedCommand = this.Command as RoutedCommand;
                if (routedCommand != null)
                {
                    if (target == null)
                    {
                        target = this;
                    }
                    this.CanExecute = routedCommand.CanExecute(parameter, target);
                    return;
                }
                this.CanExecute = this.Command.CanExecute(parameter);
                return;
            }
            this.CanExecute = true;
        }

        #endregion


        #region Override

        /// <summary>
        /// WPF consults this when IsEnabled is coerced. A false CanExecute disables the control
        /// even inside an enabled parent, but a true value never enables a control the base rule
        /// disables.
        /// </summary>
        protected override bool IsEnabledCore
        {
            get
            {
                return base.IsEnabledCore && this.CanExecute;
            }
        }

        #endregion

        #region Properties

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter",
                                        typeof(object),
                                        typeof(ComboBox),
                                        new FrameworkPropertyMetadata((object)null));

        [System.ComponentModel.Bindable(true)]
        public object CommandParameter
        {
            get
            {
                return this.GetValue(ComboBox.CommandParameterProperty);
            }
            set
            {
                this.SetValue(ComboBox.CommandParameterProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only consulted for RoutedCommand. When it is null, the control itself is the target.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget",
                                        typeof(IInputElement),
                                        typeof(ComboBox),
                                        new FrameworkPropertyMetadata((IInputElement)null));

        [System.ComponentModel.Bindable(true)]
        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)this.GetValue(ComboBox.CommandTargetProperty);
            }
            set
            {
                this.SetValue(ComboBox.CommandTargetProperty, value);
            }
        }

        #endregion
        /// <summary>
        /// The setter acts only on a real change. It then calls CoerceValue on IsEnabled so WPF
        /// re-reads IsEnabledCore; without that call, the enabled state would not follow the
        /// command.
        /// </summary>
        private bool CanExecute
        {
            get
            {
                return this._canExecute;
            }
            set
            {
                if (value != this.CanExecute)
                {
                    this._canExecute = value;
                    this.CoerceValue(IsEnabledProperty);
                }
            }
        }

        /// <summary>
        /// Runs base processing first, so SelectionChanged listeners are notified before the
        /// command runs. CanExecute is asked afresh here rather than read from the cached flag, and
        /// the command is skipped silently when it answers false. This happens on every selection
        /// change, including ones made from code or bindings.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (this.Command != null)
            {
                object parameter = this.CommandParameter;
                IInputElement target = this.CommandTarget;
                RoutedCommand routedCommand = this.Command as RoutedCommand;
                if (routedCommand != null)
                {
                    if (target == null)
                    {
                        target = this;
                    }
                    if (routedCommand.CanExecute(parameter, target))
                    {
                        routedCommand.Execute(parameter, target);
                    }
                }
                else if (this.Command.CanExecute(parameter))
                {
                    this.Command.Execute(parameter);
                }
            }
        }
    }
}
