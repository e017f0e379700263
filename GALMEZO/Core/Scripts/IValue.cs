/*
 * Contract for a settable untyped value that raises change notifications and reports configuration
 * state.
 */
using System.ComponentModel;

namespace GALMEZO.Core.Scripts
{
    public interface IValue : INotifyPropertyChanged, IConfiguredInfo
    {
        object Value { get; set; }
    }
}
