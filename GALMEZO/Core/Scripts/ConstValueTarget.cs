/*
 * Holds fixed values as targets. ConstValueTarget stores a struct and resolves to it, wrapped as
 * nullable. ConstNullableValueTarget stores a reference value or defers to another target, and
 * choosing one clears the other. Both keep the value in the explicit IValue.Value slot and raise
 * change notifications for Value and IsSelfConfigured. The reference variant also notifies for
 * parentTarget and Source.
 */
using GALMEZO.Core.Devices;
using System.ComponentModel;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;

namespace GALMEZO.Core.Scripts
{
    public sealed class ConstValueTarget<T>: Target<T?>, IValue, INotifyPropertyChanged, IConfiguredInfo
        where T: struct
    {
        public T Value
        {
            get => (T)(this as IValue).Value;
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

        public ConstValueTarget(T value, Script game): base(game)
        {
            try {
                // The lambda reads Value on each call instead of capturing the constructor
                // argument, so later assignments to Value change what the target resolves to.
                resolveFunction = (i) =>new T? ( Value);
                Value = value;
            } catch {
                this.LogMethod();
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// T is a struct, so the boxed value stored by the constructor is never null, and this is
        /// true once construction finishes.
        /// </summary>
        public bool IsSelfConfigured => (this as IValue).Value != null;

        public bool IsChildrenConfigured => true;

        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
    }
    public sealed class ConstNullableValueTarget<T> : Target<T>, IValue, INotifyPropertyChanged, IConfiguredInfo
        where T: class
    {
        public T Value
        {
            get => (T)(this as IValue).Value;
            set
            {
                (this as IValue).Value = value;
                // Assigning a fixed value detaches any parent target, so resolution falls back to
                // the stored value.
                parentTarget = null;
                (this as INotifyPropertyChanged).NotifyPropertyChanged(
                    PropertyChanged
                    , nameof(Value)
                    , nameof(IsSelfConfigured)
                    , nameof(parentTarget)
                    , nameof(Source)
                );
            }
        }

        public void setParentTarget (Target<T> newParentTarget)
        {
            // This mirrors the Value setter: it clears the stored value so that Source and
            // IsSelfConfigured report the new parent. Passing null leaves neither set, and
            // IsSelfConfigured becomes false.
            try {
                (this as IValue).Value = null;
                parentTarget = newParentTarget;
                (this as INotifyPropertyChanged).NotifyPropertyChanged(
                    PropertyChanged
                    , nameof(Value)
                    , nameof(IsSelfConfigured)
                    , nameof(parentTarget)
                    , nameof(Source)
                );
            } catch {
                this.LogMethod();
                throw;
            }
        }
        public object Source => parentTarget as object ?? Value as object;

        object IValue.Value { get; set; }

        public ConstNullableValueTarget(T value, Script game): base(game)
        {
            try {
                // A parent target, when set, takes priority and its result is cast to T. Otherwise
                // the stored Value is returned.
                resolveFunction = (i) => parentTarget == null ? Value : (T)parentTarget.value(i);
                Value = value;
            } catch {
                this.LogMethod();
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelfConfigured => Source != null;

        public bool IsChildrenConfigured => true;

        public bool IsFullyConfigured => IsSelfConfigured && IsChildrenConfigured;
    }

}
