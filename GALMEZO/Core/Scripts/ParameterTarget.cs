/*
 * A parameter whose value is a target of type T, exposed to callers through ITargetInfo as an
 * untyped ITarget. It is stored as the path string made by ToPath, and ITargetFromPath turns that
 * string back into a target bound to the action's event executor.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Devices;
using System;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    class ParameterTarget<T> : Parameter, ITargetInfo where T : ITarget
    {
        public new T paramValue
        {
            get
            {
                return (T)base.paramValue;
            }
            set
            {
                base.paramValue = value;
            }
        }

        public ITarget target
        {
            get
            {
                return paramValue;
            }
            set
            {
                // A value that is not a T is ignored, but the notification is still raised.
                if(value is T) paramValue = (T)value;
                NotifyPropertyChanged(nameof(target));
            }
        }

        public Type targetResultType
        {
            get
            {
                // The result type of the target, taken from the return type of T's resolve method;
                // for a Target<Team> subclass this is Team.
                return typeof(T).GetMethod("resolve").ReturnType;
            }
        }

        public ParameterTarget(Action action, bool required = false) : base(action, required)
        {
        }
        protected override void WriteParamValue(XmlElement element)
        {
            try
            {
                // ToPath writes NULL for a missing target.
                element.SetAttribute("Value", paramValue.ToPath());
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected override void ReadParamValue(XmlElement element)
        {
            try
            {
                paramValue = (T)action.eventExecutor.ITargetFromPath(element.GetAttribute("Value"));
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
