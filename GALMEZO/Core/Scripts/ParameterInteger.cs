/*
 * A parameter holding an int. The base Write stores it as decimal text, and ReadParamValue reads
 * it back with int.Parse.
 */
using BaseExtentionLibrary;
using System;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public class ParameterInteger:Parameter
    {
        /// <summary>
        /// The bounds default to 0 and Int32.MaxValue.
        /// </summary>
        public int minValue;
        public int maxValue = Int32.MaxValue;
        public new int paramValue
        {
            get
            {
                // Throws if no value has been set, since null cannot be unboxed to int.
                return (int)base.paramValue;
            }
            set
            {
                base.paramValue = value;
            }
        }
        public ParameterInteger(Action action, bool required = false) : base(action, required)
        {
        }

        protected override void ReadParamValue(XmlElement element)
        {
            try
            {
                paramValue = int.Parse(element.GetAttribute("Value"));
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
