/*
 * A parameter holding a value of struct type E, meant for enums. The base Write stores the value
 * through ToString, and Read parses it back with Enum.Parse.
 */
using BaseExtentionLibrary;
using System;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public class ParameterEnum<E> : Parameter where E : struct
    {
        public new E paramValue
        {
            get
            {
                // Unboxing throws if no value has been set, because base.paramValue is then null.
                return (E)base.paramValue;
            }
            set
            {
                base.paramValue = value;
            }
        }
        public ParameterEnum(Action action, bool required = false) : base(action, required)
        {
        }

        protected override void ReadParamValue(XmlElement element)
        {
            try
            {
                paramValue = (E)Enum.Parse(typeof(E), element.GetAttribute("Value"));
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
