/*
 * A parameter whose value is a Counter from the action's script. The counter is saved by its Name
 * and restored by looking that name up in action.script.Counters.
 */
using BaseExtentionLibrary;
using System;
using System.Linq;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public class ParameterCounter : Parameter
    {
        public new Counter paramValue
        {
            get
            {
                return (Counter)base.paramValue;
            }
            set
            {
                base.paramValue = value;
            }
        }

        public ParameterCounter(Action action, bool required = false) : base(action, required)
        {
        }
        protected override void WriteParamValue(XmlElement element)
        {
            try
            {
                // paramValue must be set, because a null counter throws here.
                element.SetAttribute("Value", paramValue.Name);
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
                var counterName = element.GetAttribute("Value");
                // If no counter has a matching name, paramValue is left null, which marks the
                // parameter as not self-configured.
                paramValue = action.script.Counters.FirstOrDefault((c)=>c.Name.Equals(counterName));
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
