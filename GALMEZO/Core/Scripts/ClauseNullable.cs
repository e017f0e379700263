/*
 * Evaluates a clause that compares two resolved values of a reference type, with an optional link
 * to a further clause. resolve looks up both targets in the inputs dictionary, compares them with
 * CompareTo under the chosen operand, and passes control to the next clause only when the
 * comparison holds, so a chain is true only if every link passes. Write stores the chain as XML:
 * each link becomes a nested child element tagged with its type's assembly-qualified name. Read
 * rebuilds the chain by reflection and hands the same eventExecutor to each link, so the executor
 * must be set through the constructor before Read runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Core.Scripts
{
    public class ClauseNullable<T> : IClause, INotifyPropertyChanged, IConfiguredInfo where T : class, IComparable
    {
        public CustomEventExecutor eventExecutor { get; protected set; }

        public Target<T> firstArgument { get; set; }
        public Target<T> secondArgument { get; set; }
        private IClause _nextClause;
        public IClause nextClause
        {
            get { return _nextClause; }
            set
            {
                _nextClause = value;
                // Raises PropertyChanged so listeners see when the chain is relinked.
                this.NotifyPropertyChanged(PropertyChanged, "nextClause");
            }
        }

        public Operand operand { get; set; }

        public ClauseNullable(CustomEventExecutor eventExecutor)
        {
            try
            {
                this.eventExecutor = eventExecutor;
            }
            catch
            {
                this.LogMethod(".ctor");
                throw;
            }
        }
        public bool resolve(Dictionary<string,object> inputs)
        {
            try
            {
                var resolve1 = firstArgument.resolve(inputs);
                var resolve2 = secondArgument.resolve(inputs);
                // If either side resolves to null, the clause is false and CompareTo is never
                // called.
                if(resolve1 == null || resolve2 == null) { return false; }
                // The first argument is compared to the second, so Greater means first > second:
                // for 5 and 3, comp > 0 and the result is true.
                var comp = resolve1.CompareTo(resolve2);
                var usable = false;
                switch (operand)
                {
                    case Operand.Equal:
                        usable = comp == 0;
                        break;
                    case Operand.NotEqual:
                        usable = comp != 0;
                        break;
                    case Operand.Greater:
                        usable = comp > 0;
                        break;
                    case Operand.Less:
                        usable = comp < 0;
                        break;
                    case Operand.GreaterOrEqual:
                        usable = comp >= 0;
                        break;
                    case Operand.LessOrEqual:
                        usable = comp <= 0;
                        break;
                    default:
                        // An operand value outside the six cases throws here; the catch below logs
                        // it and rethrows.
                        throw new InvalidEnumArgumentException();
                }
                if (usable)
                {
                    // A passing clause with no next link ends the chain as true, and any failing
                    // link makes the whole chain false.
                    return nextClause?.resolve(inputs) ?? true;
                }
                else return false;
            }
            catch
            {
                this.LogMethod("resolve");
                // Plain throw keeps the original exception and stack after logging.
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private const double SERIALIZATION_VERSION = 1.0;
        public void Write(XmlElement element)
        {
            try
            {
                element.SetAttribute(nameof(SERIALIZATION_VERSION), SERIALIZATION_VERSION.ToString());
                element.SetAttribute(nameof(firstArgument), firstArgument.ToPath());
                element.SetAttribute(nameof(secondArgument), secondArgument.ToPath());
                element.SetAttribute(nameof(operand), operand.ToString());
                if (nextClause != null)
                {
                    var clausElement = element.OwnerDocument.CreateElement(nameof(nextClause));
                    element.AppendChild(clausElement);
                    // The type name is saved so Read can build the right clause class.
                    clausElement.SetAttribute(nameof(Type.AssemblyQualifiedName), nextClause.GetType().AssemblyQualifiedName);
                    nextClause.Write(clausElement);
                }
            }
            catch
            {
                this.LogMethod(nameof(Write));
                throw;
            }
        }
        public void Read(XmlElement element)
        {
            try
            {
                // The parsed value is not kept, so a version attribute that cannot be parsed
                // throws here before any field changes.
                double.Parse(element.GetAttribute(nameof(SERIALIZATION_VERSION)), CultureInfo.InvariantCulture);
                firstArgument = ITargetExtension.ITargetFromPath<Target<T>>(eventExecutor, element.GetAttribute(nameof(firstArgument)));
                secondArgument = ITargetExtension.ITargetFromPath<Target<T>>(eventExecutor, element.GetAttribute(nameof(secondArgument)));
                operand = (Operand)Enum.Parse(typeof(Operand),element.GetAttribute(nameof(operand)));
                // Cleared first so a link left from an earlier read does not stay when this
                // element has no nextClause child.
                nextClause = null;
                var clauseElement = element["nextClause"];
                if(clauseElement != null)
                {
                    var type = Type.GetType(clauseElement.GetAttribute(nameof(Type.AssemblyQualifiedName)));
                    // The saved type needs a constructor that takes a single CustomEventExecutor,
                    // or this line fails.
                    nextClause = (IClause)type.GetConstructor(new Type[] { typeof(CustomEventExecutor) }).Invoke(new object[] { eventExecutor });
                    nextClause.Read(clauseElement);
                }
            }
            catch
            {
                this.LogMethod(nameof(Read));
                throw;
            }
        }

        /// <summary>
        /// Both arguments must be non-null, and an argument that does not implement IConfiguredInfo
        /// counts as configured.
        /// </summary>
        public bool IsSelfConfigured => firstArgument != null && secondArgument != null
            && ((firstArgument as IConfiguredInfo)?.IsFullyConfigured ?? true) 
            && ((secondArgument as IConfiguredInfo)?.IsFullyConfigured ?? true);

        public bool IsChildrenConfigured => nextClause?.IsFullyConfigured ?? true;

        /// <summary>
        /// Through IsChildrenConfigured this repeats down the chain, so one unconfigured link makes
        /// the whole chain report false.
        /// </summary>
        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
    }
}
