/*
 * ITarget computes a value from named inputs, reports its value type, and links to a parent target
 * and its Script; ITargetInfo pairs a settable target with an expected result type.
 */
using System;
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public interface ITarget
    {
        ITarget parentTarget { get; }
        Script Game { get; }
        Type GetValueType();
        object value(Dictionary<string, object> inputs);
    }

    public interface ITargetInfo
    {
        ITarget target { get; set; }
        Type targetResultType { get; }
    }
}
