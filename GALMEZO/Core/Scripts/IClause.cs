/*
 * Clauses chain through nextClause, each resolving to a bool against a name-keyed input dictionary
 * and reading or writing itself as an XML element. IConfiguredInfo reports whether configuration
 * is complete for the object itself, its children, or fully.
 */
using GALMEZO.Core.Devices;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Xml;

namespace GALMEZO.Core.Scripts
{
    public interface IClause : INotifyPropertyChanged, IConfiguredInfo
    {
        CustomEventExecutor eventExecutor { get; }

        IClause nextClause { get; set; }

        bool resolve(Dictionary<string, object> inputs);
        void Write(XmlElement element);
        void Read(XmlElement element);
    }

    public interface IConfiguredInfo
    {
        bool IsSelfConfigured { get; }
        bool IsChildrenConfigured { get; }
        bool IsFullyConfigured { get; }
    }
}
