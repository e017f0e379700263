/*
 * Holds one configurable argument of an action: its position among the action's parameters,
 * whether it is switched on, a two-language comment and a typed value, and raises change
 * notifications for all of them. A positive order means enabled. enable and disable renumber the
 * sibling parameters in action.parameters so that enabled orders stay a gapless run 1, 2, 3 and so
 * on. Write and Read store the comments, order and value as XML attributes; subclasses handle the
 * value part through WriteParamValue and ReadParamValue. Setting a non-null value marks the
 * parameter self-configured.
 */
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public abstract class Parameter : INotifyPropertyChanged, IConfiguredInfo
    {
        /// <summary>
        /// A value of zero or below means disabled; enabled parameters carry positions from 1 up.
        /// </summary>
        private int _order;
        public int order
        {
            get
            {
                return _order;
            }
            protected set
            {
                // isEnabled is derived from order, so its old value is captured first. Its
                // notification is raised only when the change crosses zero, e.g. 0 to 3 but not 2
                // to 3.
                var enableBefore = isEnabled;
                _order = value;
                NotifyPropertyChanged(nameof(order));
                if (enableBefore != isEnabled) NotifyPropertyChanged(nameof(isEnabled));
            }
        }
        public bool isEnabled
        {
            get
            {
                return order > 0;
            }
            set
            {
                if (value) enable();
                else disable();
            }
        }
        public bool isRequired { get; protected set; }
        public string title { get; set; }
        public Action action { get; protected set; }

        private object _paramValue;
        public object paramValue
        {
            get
            {
                return _paramValue;
            }
            set
            {
                _paramValue = value;
                // Any non-null value counts as configured. This setter also raises the
                // IsSelfConfigured and IsFullyConfigured notifications.
                IsSelfConfigured = value != null;
                NotifyPropertyChanged(nameof(paramValue));
            }
        }

        #region Comments
        private string _comment = string.Empty;
        /// <summary>
        /// Both language variants are kept so that Write can store the one not shown in Comment.
        /// Read fills them from the Comment and Commenten attributes.
        /// </summary>
        private string comment_ru = "";
        private string comment_en = "";

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                NotifyPropertyChanged(nameof(Comment));
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        public bool Dynamic
        {
            get
            {
                // True only for an enabled parameter whose comment has text other than whitespace.
                return !(_comment.Trim() == string.Empty) && order>0;
            }
        }
        public Parameter(Action action, bool required = false)
        {
            try
            {
                this.action = action;
                isRequired = required;
                // Required parameters start enabled, and disable() refuses to turn them off.
                if (required) enable();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public virtual void enable()
        {
            try
            {
                if (order > 0) return;
                // Places this parameter after the highest order among the action's parameters,
                // e.g. orders 1, 2, 0 give 3. An empty parameters dictionary makes Max throw, and
                // the exception is logged and rethrown.
                order = action.parameters.Values.Max((p) => p.order) + 1;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public virtual void disable()
        {
            try
            {
                if (order <= 0 || isRequired) return;
                // The parameters after this one are collected before order is reset, because the
                // filter compares against the current order. Each then moves up one so the run has
                // no gap, e.g. disabling order 2 out of 1..4 turns 3 and 4 into 2 and 3.
                var left = action.parameters.Values.Where((p) => p.order > order).ToList();
                order = 0;
                foreach (var p in left) p.order--;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        #region Serialization
        private const double SERIALIZATION_VERSION = 1.0;
        public void Write(XmlElement element)
        {
            try
            {
                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());
                // The Comment attribute holds the Russian text and Commenten holds the English
                // one. The live Comment goes into the slot for the current locale, and the stored
                // text of the other language goes into the other slot.
                if (ConfigurationSettings.Locale() != "ru")
                {
                    element.SetAttribute("Commenten", Comment);
                    element.SetAttribute("Comment", comment_ru);
                }
                else
                {
                    element.SetAttribute("Comment", Comment);
                    element.SetAttribute("Commenten", comment_en);
                }
                element.SetAttribute("Order", order.ToString());
                
                WriteParamValue(element);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        public void Read(XmlElement element)
        {
            try
            {
                // A missing or non-numeric version attribute makes Parse throw.
                var serialVersion = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"));
                comment_ru = element.GetAttribute("Comment");
                comment_en = element.GetAttribute("Commenten");
                if (ConfigurationSettings.Locale() != "ru")
                {
                    Comment = comment_en;
                }
                else
                {
                    Comment = comment_ru;
                }
                
                // Order is assigned directly, without enable or disable, so sibling parameters are
                // not renumbered while loading.
                order = int.Parse(element.GetAttribute("Order"));
                ReadParamValue(element);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected virtual void WriteParamValue(XmlElement element)
        {
            try
            {
                // The default value format is the ToString of the stored value, so a null
                // paramValue throws here.
                element.SetAttribute("Value", paramValue.ToString());
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        protected abstract void ReadParamValue(XmlElement element);
        #endregion

        #region IConfiguredInfo
        protected void NotifyPropertyChanged(params string[] names)
        {
            INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, names);
        }

        private bool _isSelfConfigured = false;
        public bool IsSelfConfigured
        {
            get
            {
                return _isSelfConfigured;
            }
            protected set
            {
                _isSelfConfigured = value;
                NotifyPropertyChanged(nameof(IsSelfConfigured), nameof(IsFullyConfigured));
            }
        }
        public bool IsChildrenConfigured
        {
            get
            {
                // Parameters have no child items, so this is constant.
                return true;
            }
        }
        /// <summary>
        /// Subclasses may override this to ignore the value, as ParameterSoundFile does.
        /// </summary>
        public virtual bool IsFullyConfigured
        {
            get
            {
                return _isSelfConfigured;
            }
        }
        #endregion
    }
}
