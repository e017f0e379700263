/*
 * Contract for an object holding immutable arrays of event executors and dynamic parameters, with
 * methods to add or remove them and an event reporting event-list changes.
 */
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using GALMEZO.Core.Scripts;

namespace GALMEZO.Core.Devices
{
    public interface IRules
    {
        ImmutableArray<CustomEventExecutor> events { get; }
        ImmutableArray<Parameter> Dynamics { get; set; }
        event EventsChangedEventHandler EventsChangedEvent;
        void addEvents(params CustomEventExecutor[] range);
        void removeEvents(params CustomEventExecutor[] range);
        void addDynamics(params Parameter[] range);
    }
}
