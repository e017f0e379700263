/*
 * Base for script actions. Each action owns named Parameters, always including delay and repeat,
 * an optional target picked from its executor's targets by result type, and XML persistence.
 * executeAsync runs the subclass's executeActionAsync after the optional delay and as often as
 * repeat says, and skips any call whose target value is already running. Its configured state
 * combines IsSelfConfigured, meaning the target is present or not needed, with the state of every
 * enabled parameter, and changes are announced through PropertyChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Linq;
using BaseExtentionLibrary;

using System.ComponentModel;
using System.Xml;
using static BaseExtentionLibrary.Extentions.INotifyPropertyChangedEx;

namespace GALMEZO.Core.Scripts
{
    public abstract class Action : INotifyPropertyChanged, ITargetInfo, IConfiguredInfo
    {
        ITarget _target;
        public delegate void ParameterStateChangedEventHandler(Action sender, Parameter parameter);

        /// <summary>
        /// Type the target must produce; null means the action needs no target. It is read from the
        /// base constructor, so an override must not rely on fields set in the subclass
        /// constructor.
        /// </summary>
        public abstract Type targetResultType { get; }
        public event PropertyChangedEventHandler PropertyChanged;
        public event ParameterStateChangedEventHandler ParameterStateChanged;        

        public Dictionary<string,Parameter> parameters { get; protected set; } = new Dictionary<string, Parameter>();
        public ParameterInteger paramDelay { get { return (ParameterInteger)parameters[nameof(paramDelay)]; } }
        public ParameterInteger paramRepeat { get { return (ParameterInteger)parameters[nameof(paramRepeat)]; } }

        public CustomEventExecutor eventExecutor { get;  protected set; }

        public ITarget target
        {
            get
            {
                return _target;
            }

            set
            {
                _target = value;
                // An action that needs no target counts as configured even with a null target.
                IsSelfConfigured = value != null || targetResultType == null;
                this.NotifyPropertyChanged(PropertyChanged, nameof(target));
            }
        }

        public Script script
        {
            get
            {
                return eventExecutor.game;
            }
        }

        public IEnumerable<Parameter> disabledParameters
        {
            get
            {
                return parameters.Values.Where(p => !p.isEnabled);
            }
        }
        public IEnumerable<Parameter> enabledParameters
        {
            get
            {
                return parameters.Values.Where(p => p.isEnabled);
            }
        }


        private string _comment = string.Empty;
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(Comment));
            }
        }

        /// <summary>
        /// Target values currently executing, shared by concurrent executeAsync calls and guarded
        /// by locking on the list itself.
        /// </summary>
        List<Object> syncList = new List<Object>();
        protected double SERIALIZATION_VERSION = 1;

        public Action(CustomEventExecutor eventExecutor)
        {
            try
            {
                this.eventExecutor = eventExecutor;
                // Picks the first executor target whose value type fits; with none, target stays
                // null and the action is not self-configured.
                target = targetResultType == null ? null : eventExecutor.targets.FirstOrDefault(t => targetResultType.IsAssignableFrom(t.GetValueType()));
                // Added before initializeParams so subclasses can read them; a subclass that adds
                // the same key makes Dictionary.Add throw.
                parameters.Add(nameof(paramDelay), new ParameterInteger(this, false) { paramValue = 0 });
                parameters.Add(nameof(paramRepeat), new ParameterInteger(this, false) { paramValue = 0 });
                initializeParams();
                // Only parameters present at this point get the handler, so later additions raise
                // no ParameterStateChanged.
                foreach (var parameter in parameters)
                {
                    parameter.Value.PropertyChanged += (object sender, PropertyChangedEventArgs eventArgs) =>
                    {
                        if (eventArgs.PropertyName.Equals(nameof(Parameter.isEnabled)))
                        {
                            ParameterStateChanged?.Invoke(this, parameter.Value);
                            this.NotifyPropertyChanged(PropertyChanged, nameof(disabledParameters));
                        }
                    };
                }
                // Registers with the executor only after the parameters are complete.
                eventExecutor.addActions(this);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected abstract void initializeParams();
        protected abstract Task executeActionAsync(Dictionary<string, Object> inputs, CancellationToken cancellationToken);

        public virtual async Task executeAsync(Dictionary<string, Object> inputs, CancellationToken cancellationToken)
        {
            try
            {
                object syncObj;
                lock (syncList)
                {
                    // Without a target a fresh object is used, so targetless calls never block
                    // each other.
                    syncObj = target?.value(inputs) ?? new Object();
                    // A second call for a value already running returns at once instead of
                    // waiting; matching uses the value's Equals.
                    if (syncList.Contains(syncObj))
                    {
                        return;
                    }
                    else
                    {
                        syncList.Add(syncObj);
                    }
                }
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    int repeated = 0;
                    // The loop runs at least once. With repeat disabled it runs once; enabled with
                    // 0 or less it repeats until cancelled; enabled with N it runs N times, e.g.
                    // N=3 stops when repeated reaches 3, since 3-3 is not above 0.
                    do
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        if (paramDelay.isEnabled)
                        {
                            // The delay value is in seconds.
                            await Task.Delay(paramDelay.paramValue * 1000, cancellationToken);
                        }
                        await executeActionAsync(inputs, cancellationToken);
                        repeated++;
                    } while (paramRepeat.isEnabled && (paramRepeat.paramValue <= 0 || paramRepeat.paramValue - repeated > 0));
                }
                finally
                {
                    // Runs even after cancellation or an exception, so the value is freed for
                    // later calls.
                    lock (syncList)
                    {
                        syncList.Remove(syncObj);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        
        public void Write(XmlElement element)
        {
            try
            {
                // Read expects these attributes back: version, an optional comment, one Parameter
                // element per entry named by its key, and the target path.
                element.SetAttribute(nameof(SERIALIZATION_VERSION), SERIALIZATION_VERSION.ToString());
                if (!String.IsNullOrWhiteSpace(Comment))
                {
                    element.SetAttribute("Comment", Comment);
                }
                XmlElement elementParameters = element.OwnerDocument.CreateElement("Parameters");
                element.AppendChild(elementParameters);
                foreach (var parameter in parameters)
                {
                    XmlElement elementParameter = element.OwnerDocument.CreateElement("Parameter");
                    elementParameters.AppendChild(elementParameter);
                    elementParameter.SetAttribute("Name", parameter.Key);
                    parameter.Value.Write(elementParameter);
                }
                element.SetAttribute(nameof(target), target.ToPath());
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        public virtual void Read(XmlElement element)
        {
            try
            {
                double version = double.Parse(element.GetAttribute(nameof(SERIALIZATION_VERSION)));
                // GetAttribute returns an empty string when the attribute is missing, so an action
                // saved without a comment reads back with an empty one.
                Comment = element.GetAttribute("Comment");
                foreach (XmlElement elementParameter in element["Parameters"])
                {
                    string name = elementParameter.GetAttribute("Name");
                    // A name not in parameters throws KeyNotFoundException, which is logged and
                    // rethrown.
                    Parameter parameter = parameters[name];
                    parameter.Read(elementParameter);
                    // Dynamic parameters are also registered with the script that owns the
                    // executor.
                    if (parameter.Dynamic)
                    {
                        script.addDynamics(parameter);
                    }
                }
                string targetPath = element.GetAttribute(nameof(target));
                // Setting through the property also refreshes IsSelfConfigured.
                this.target = ITargetExtension.ITargetFromPath(eventExecutor, targetPath);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        bool _isSelfConfigured;
        public virtual bool IsSelfConfigured
        {
            get { return _isSelfConfigured; }
            protected set
            {
                _isSelfConfigured = value;
                // IsFullyConfigured depends on this value, so both names are announced.
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsSelfConfigured), nameof(IsFullyConfigured));
            }
        }
        public bool IsChildrenConfigured
        {
            get
            {
                // Disabled parameters are ignored, and with no enabled parameters this is true.
                return !enabledParameters.Any(p => !p.IsFullyConfigured);
            }
        }
        public bool IsFullyConfigured { get { return IsSelfConfigured && IsChildrenConfigured; } }
    }

    public abstract class ActionOnPlayer : Action
    {
        public ActionOnPlayer(CustomEventExecutor eventExecutor) : base(eventExecutor)
        {
        }

        public override Type targetResultType => typeof(Devices.GameSet);

        /// <summary>
        /// Accepts a single-player or a player-collection target; any other target type, or a null
        /// result, yields an empty array, never null.
        /// </summary>
        protected IEnumerable<GALMEZO.Core.Devices.GameSet> getTargets(Dictionary<string, Object> inputs)
        {
            try
            {
                IEnumerable<GALMEZO.Core.Devices.GameSet> value = null;
                if (target is Target<GALMEZO.Core.Devices.GameSet>)
                {
                    var v = (target as Target<GALMEZO.Core.Devices.GameSet>).resolve(inputs);
                    value = v == null ? null : new GALMEZO.Core.Devices.GameSet[] { v };
                }
                else if (target is Target<IEnumerable<GALMEZO.Core.Devices.GameSet>>)
                {
                    value = (target as Target<IEnumerable<GALMEZO.Core.Devices.GameSet>>).resolve(inputs);
                }
                return value ?? new GALMEZO.Core.Devices.GameSet[] { };
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
