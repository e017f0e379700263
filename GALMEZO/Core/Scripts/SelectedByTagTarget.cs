/*
 * Filters a parent enumerable target down to the items whose Tag equals the stored integer Value.
 * Value is read on each resolution, so changing it changes the selection.
 */
using System.ComponentModel;
using System.Linq;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Devices;

namespace GALMEZO.Core.Scripts
{
    public sealed class SelectedByTagTarget<T>: CustomIEnumerableTarget<T>, IValueAsTargetParam, IValue, INotifyPropertyChanged, IConfiguredInfo where T: ITag
    {
        public int Value
        {
            // Reads as 0 until a value is set, and IsSelfConfigured stays false until then.
            get => (int)((this as IValue).Value ?? 0);
            set
            {
                (this as IValue).Value = value;
                (this as INotifyPropertyChanged).NotifyPropertyChanged(
                    PropertyChanged
                    , nameof(Value)
                    , nameof(IsSelfConfigured)
                );
            }
        }

        object IValue.Value { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectedByTagTarget(CustomIEnumerableTarget<T> parent)
            : base(parent, i => null)
        { 
            resolveFunction = i => parent.resolve(i)?.Where(t => t.Tag == Value);
        }

        public bool IsSelfConfigured => (this as IValue).Value != null;

        public bool IsChildrenConfigured => true;

        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
    }
}
