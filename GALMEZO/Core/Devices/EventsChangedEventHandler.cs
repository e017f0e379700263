/*
 * Callback signature for changes to an IRules event list, carrying the affected executors and an
 * isAdded flag.
 */
using GALMEZO.Core.Scripts;

namespace GALMEZO.Core.Devices
{
    public delegate void EventsChangedEventHandler(IRules sender, CustomEventExecutor[] events, bool isAdded);
}
