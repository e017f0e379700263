/*
 * An integer counter tied to a Script that can count up by one each second on its own and reports
 * changes to bindings and subscribers. add and set are serialized by one lock and raise
 * ValueChangedEvent with the old value. run, stop, switchState and the timer callback share a
 * second lock that guards State and the timer. Counting uses a one-shot Timer that each tick
 * re-creates, and the counter stops itself when its game raises GameFinishedEvent.
 */
using BaseExtentionLibrary.Extentions;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;

namespace GALMEZO.Core.Scripts
{
    public class Counter : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Two locks let the timer callback release the state lock before calling add, so it never
        /// holds both at once.
        /// </summary>
        private object _valueChangeLocker = new object();
        private object _stateChangeLocker = new object();

        private string _name;
        public string Name
        {
            get => _name;
            private set
            {
                _name = value;
                INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, nameof(Name));
            }
        }
        private int _value;
        /// <summary>
        /// Each setter raises PropertyChanged after storing the value. Value's setter is protected,
        /// so outside code changes it only through add or set.
        /// </summary>
        public int Value
        {
            get => _value;
            protected set
            {
                _value = value;
                INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, nameof(Value));
            }
        }
        private CounterState _state = CounterState.Stopped;
        public CounterState State
        {
            get => _state;
            private set
            {
                _state = value;
                INotifyPropertyChangedEx.NotifyPropertyChanged(this, PropertyChanged, nameof(State));
            }
        }

        public Script Game { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected Timer timer;
        public event ValueChangedEventHandler ValueChangedEvent;

        public Counter(string name, Script game)
        {
            try
            {
                Name = name;
                Game = game;

                // This subscription makes a finished game call stop, which halts counting if the
                // counter is running.
                Game.GameFinishedEvent += onGameFinishedEvent;
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        private void onGameFinishedEvent(Script sender)
        {
            try
            {
                stop();
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        public void add(int operand)
        {
            try
            {
                lock (_valueChangeLocker)
                {
                    // The old value is captured inside the lock, so subscribers get exactly the
                    // value this call replaced; for example, Value 5 with add(3) stores 8 and
                    // reports 5.
                    int oldValue = Value;

                    Value += operand;

                    ValueChangedEvent?.Invoke(this, oldValue);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void set(int newValue)
        {
            try
            {
                lock (_valueChangeLocker)
                {
                    int oldValue = Value;

                    Value = newValue;

                    // Handlers run while the value lock is held; it is a Monitor lock, so a
                    // handler calling add or set on the same counter re-enters it on the same
                    // thread.
                    ValueChangedEvent?.Invoke(this, oldValue);
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        private void doRun()
        {
            try
            {
                State = CounterState.Running;

                // A due time of 1000 ms with period -1 gives a single tick; onTimer re-arms by
                // calling doRun again, so Value rises about once a second while Running.
                timer = new Timer(onTimer, null, 1000, -1);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        private void doStop()
        {
            try
            {
                timer.Dispose();

                State = CounterState.Stopped;
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void run()
        {
            try
            {
                lock (_stateChangeLocker)
                {
                    if (State == CounterState.Stopped)
                    {
                        doRun();
                    }
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void stop()
        {
            try
            {
                lock (_stateChangeLocker)
                {
                    if (State == CounterState.Running)
                    {
                        doStop();
                    }
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
        public void switchState()
        {
            try
            {
                lock (_stateChangeLocker)
                {
                    switch (State)
                    {
                        case CounterState.Running:
                            doStop();
                            break;
                        case CounterState.Stopped:
                            doRun();
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// The fired timer is disposed first, and if stop ran in the meantime the tick returns
        /// without counting. Otherwise a new timer is made before add(1), so each interval is
        /// measured from this callback. For example, run at 0 s gives ticks near 1 s and 2 s,
        /// raising Value by 2.
        /// </summary>
        private void onTimer(object state)
        {
            try
            {
                lock (_stateChangeLocker)
                {
                    timer.Dispose();

                    if (State != CounterState.Running) return;

                    doRun();
                }

                // add(1) runs after the state lock is released, so only the value lock is held
                // while ValueChangedEvent handlers run.
                add(1);
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        public enum CounterState { Running, Stopped }

        public delegate void ValueChangedEventHandler(Counter sender, int oldValue);

        public int CompareTo(object obj)
        {
            try
            {
                // Only Counters can be compared. Equal objects give 0; otherwise the order follows
                // each counter's position in Game.Counters.
                if (!(obj is Counter)) throw new ArgumentException();

                return obj.Equals(this) ? 0 : Game.Counters.IndexOf(this).CompareTo(Game.Counters.IndexOf((Counter)obj));
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }

        public override string ToString()
        {
            try
            {
                return Name;
            }
            catch
            {
                BaseExtentionLibrary.xLog.LogMethod(this);
                throw;
            }
        }
    }
}
