/*
 * Checks one comparison between two targets and, when it holds, passes the same inputs on to the
 * next clause, so a chain of clauses passes only if every clause in it passes. The chain is saved
 * to XML by nesting each successor inside its predecessor, tagged with its runtime type, and Read
 * rebuilds it by reflection. The constructor must set eventExecutor before Read, because the
 * targets and every rebuilt successor are created against it. The configuration checks walk the
 * same chain.
 */
using GALMEZO.Core.Commands;
using GALMEZO.Core.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// The struct constraint lets the targets be typed as Target&lt;T?&gt;, so a target with no
    /// value resolves to null instead of a default value.
    /// </summary>
    public class Clause<T>: IClause where T : struct, IComparable
    {
        public CustomEventExecutor eventExecutor { get; protected set; }
        public Target<T?> firstArgument { get; set; }
        public Target<T?> secondArgument { get; set; }
        private IClause _nextClause;
        /// <summary>
        /// Every assignment raises PropertyChanged, including the reset to null at the start of
        /// Read.
        /// </summary>
        public IClause nextClause { get => _nextClause; set { _nextClause = value; this.NotifyPropertyChanged(PropertyChanged, nameof(nextClause)); } }
        public Operand operand { get; set; }
        /// <summary>
        /// Read and CustomEventExecutor.Read both create clauses by reflection through this
        /// one-parameter constructor, so every clause type needs one.
        /// </summary>
        public Clause(CustomEventExecutor eventExecutor)
        {
            try
            {
                this.eventExecutor = eventExecutor;
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        /// <summary>
        /// If either target resolves to null, the clause returns false and nothing is compared. For
        /// example, with Greater, a first value of 5 and a second value of 3, CompareTo is
        /// positive, so this clause passes and the result depends on the next clause.
        /// </summary>
        public bool resolve(Dictionary<string, object> inputs)
        {
            try
            {
                var first = firstArgument.resolve(inputs);
                var second = secondArgument.resolve(inputs);

                if ((first is null) || (second is null))
                    return false;

                var cmpResult = ((IComparable)first).CompareTo(second);
                var passRequirement = false;
                switch (operand)
                {
                    case Operand.Equal:
                        passRequirement = cmpResult == 0;
                        break;
                    case Operand.NotEqual:
                        passRequirement = cmpResult != 0;
                        break;
                    case Operand.Greater:
                        passRequirement = cmpResult > 0;
                        break;
                    case Operand.Less:
                        passRequirement = cmpResult < 0;
                        break;
                    case Operand.GreaterOrEqual:
                        passRequirement = cmpResult >= 0;
                        break;
                    case Operand.LessOrEqual:
                        passRequirement = cmpResult <= 0;
                        break;
                    default:
                        // An operand value with no case throws here, and the shared catch logs the
                        // exception and rethrows it.
                        throw new InvalidEnumArgumentException();
                }
                // The && short-circuits, so a failing clause never resolves its successors. A
                // missing next clause counts as true, which ends the chain.
                return passRequirement && (nextClause?.resolve(inputs) ?? true);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        private const double SERIALIZATION_VERSION = 1;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public void Write(XmlElement element)
        {
            try
            {
                element.SetAttribute("SERIALIZATION_VERSION", SERIALIZATION_VERSION.ToString());

                element.SetAttribute(nameof(firstArgument), ITargetExtension.ToPath(firstArgument));
                element.SetAttribute(nameof(secondArgument), ITargetExtension.ToPath(secondArgument));

                element.SetAttribute(nameof(operand), operand.ToString());

                if (nextClause != null)
                {
                    // The child element records the successor's assembly-qualified type, so Read
                    // can recreate a clause whose T differs from this one.
                    var nextClauseElement = element.OwnerDocument.CreateElement(nameof(nextClause));
                    element.AppendChild(nextClauseElement);
                    nextClauseElement.SetAttribute("AssemblyQualifiedName", nextClause.GetType().AssemblyQualifiedName);
                    nextClause.Write(nextClauseElement);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void Read(XmlElement element)
        {
            try
            {
                // double.Parse throws on a missing attribute, because GetAttribute then returns an
                // empty string, so an element without a version stamp cannot be read.
                var ver = double.Parse(element.GetAttribute("SERIALIZATION_VERSION"), CultureInfo.InvariantCulture);

                firstArgument = ITargetExtension.ITargetFromPath<Target<T?>>(eventExecutor, element.GetAttribute(nameof(firstArgument)));
                secondArgument = ITargetExtension.ITargetFromPath<Target<T?>>(eventExecutor, element.GetAttribute(nameof(secondArgument)));

                // Enum.Parse is case-sensitive and expects the name that operand.ToString wrote in
                // Write.
                operand = (Operand)Enum.Parse(typeof(Operand), element.GetAttribute(nameof(operand)));

                // Clearing the successor first means that, when the element has no nextClause
                // child, the chain ends at this clause.
                nextClause = null;
                var nextClauseElement = element[nameof(nextClause)];
                if (nextClauseElement != null)
                {
                    Type type = Type.GetType(nextClauseElement.GetAttribute("AssemblyQualifiedName"));
                    // Each recreated successor reads its own child in turn, so the whole nested
                    // chain is rebuilt recursively.
                    nextClause = (IClause)type.GetConstructor(new[] { typeof(CustomEventExecutor) }).Invoke(new[] { eventExecutor });
                    nextClause.Read(nextClauseElement);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Both targets must be set. A target that does not implement IConfiguredInfo counts as
        /// configured.
        /// </summary>
        public bool IsSelfConfigured => firstArgument != null && secondArgument != null && ((firstArgument as IConfiguredInfo)?.IsFullyConfigured ?? true) && ((secondArgument as IConfiguredInfo)?.IsFullyConfigured ?? true);
        /// <summary>
        /// This recurses down the chain, and an empty tail counts as configured.
        /// </summary>
        public bool IsChildrenConfigured => nextClause?.IsFullyConfigured ?? true;
        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
    }
}
