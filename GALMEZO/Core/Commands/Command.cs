/*
 * Base class for radio commands sent to devices. prepareBody turns a subclass's command code and
 * body into a frame. Enqueue hands the command either to the device's own base or to every enabled
 * radio base. onAnswerReceived then decides, per answer, between success, a retry, a switch to
 * broadcast or failure. The outcome surfaces once through CommandCompletedSource, whose task
 * Enqueue returns. wasRetried, isBroadcast and isEnqueued carry state across these steps, and
 * isEnqueued is cleared only when the command finishes.
 */
using System.Collections.Generic;
using System.Linq;
using GALMEZO.Core.Devices;
using System.Threading.Tasks;
using System;
using System.Threading;
using System.Collections.Immutable;
using BaseExtentionLibrary;
using GALMEZO.Properties;

namespace GALMEZO.Core.Commands
{
    public abstract class Command
    {
        /// <summary>
        /// Frame address used when the command has no device; see address.
        /// </summary>
        protected const byte BROADCAST_ADDRESS = 11;
		protected const byte RETRY_COUNT_DEFAULT = 20;
		protected const byte RETRY_COUNT_ETHERNET_BROADCAST = 5;

        protected Device device;

		private bool _useRetry;
        private bool _isSuccessful;
        /// <summary>
        /// Counts re-sends, shared by direct retries and broadcast rounds, and reset to 0 when a
        /// direct send falls back to broadcast.
        /// </summary>
        protected int wasRetried;
        /// <summary>
        /// Makes a second Enqueue throw while the command is still pending; cleared on success or
        /// final failure.
        /// </summary>
        bool isEnqueued;
        /// <summary>
        /// Set by enqueueBroadcast and cleared by Enqueue; selects whether onAnswerReceived counts
        /// answers from all bases or handles a single direct answer.
        /// </summary>
        protected bool isBroadcast;

        /// <summary>
        /// Returns the base command code; prepareBody may set bit 7 and OR the base power into bits
        /// 5 and up.
        /// </summary>
        protected abstract byte getCommand();
        
        protected abstract IEnumerable<byte> onPrepareBody(Base radioBase);
        /// <summary>
        /// Receives the answer with its first two bytes stripped.
        /// </summary>
        protected abstract void onOkAnswer(byte[] data);
        protected abstract void onFaildAnswer();

        public Device Device
        {
            get
            {
                return device;
            }
        }

		public Command()
		{
		}

        public Command(Device device):this()
        {
            this.device = device;
        }

		public bool isBroadcastEnabled
		{
			get
			{
				return _isBroadcastEnabled;
			}

			protected set
			{
				_isBroadcastEnabled = value;
			}
		}
		public bool useRetry
		{
			get
			{
				return _useRetry;
			}

			protected set
			{
				_useRetry = value;
			}
		}
		/// <summary>
		/// When true, prepareBody sets bit 7 of the command byte.
		/// </summary>
		public bool waitForAnswer
		{
			get
			{
				return _waitForAnswer;
			}

			protected set
			{
				_waitForAnswer = value;
			}
		}
		public byte address
        {
            get
            {
                if (device != null)
                {
                    return device.address;
                }
                else
                {
                    return BROADCAST_ADDRESS;
                }
            }
        }
        public bool isSuccessful
        {
            get
            {
                return _isSuccessful;
            }

            protected set
            {
                _isSuccessful = value;
            }
        }

        private EventWaitHandle _onFinishedHandler = new EventWaitHandle(false, EventResetMode.AutoReset);
        private bool _isBroadcastEnabled = true;
        private bool _waitForAnswer = true;
		protected int retry_count_default = RETRY_COUNT_DEFAULT;

        /// <summary>
        /// Holds the awaited outcome; TrySetResult keeps only the first result, so later answers
        /// cannot change it.
        /// </summary>
        protected TaskCompletionSource<bool> CommandCompletedSource { get; private set; } = new TaskCompletionSource<bool>();
        /// <summary>
        /// Number of broadcast answers still expected, changed under waitedAnswersCountLocker
        /// because each base reports its own answer.
        /// </summary>
        private int waitedAnswersCount = 1;
        private object waitedAnswersCountLocker = new object();

        /// <summary>
        /// Builds address, count and command byte, then the body. Example: code 0x03 with
        /// waitForAnswer gives 0x83; base power 2 adds 2&lt;&lt;5 = 0x40, giving 0xC3, and an empty
        /// body makes count 1.
        /// </summary>
        public virtual IEnumerable<byte> prepareBody(Base radioBase)
        {
            try
            {
                byte command = getCommand();
                if (waitForAnswer)
                {
                    command |= 0b1000_0000;
                }
                IEnumerable<byte> body = onPrepareBody(radioBase);
                // The count covers the command byte and the body, not the address or the count
                // itself.
                byte count = (byte)(body.Count() + 1);
                byte[] head = new byte[] { address, count, command };
                head[2] |= (byte)(((byte)radioBase.power) << 5);
                return head.Concat(body);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        /// <summary>
        /// Throws when already pending or when there is no device; a device without a known base is
        /// reached by broadcast.
        /// </summary>
        public virtual Task<bool> Enqueue()
        {
            try
            {
                if (isEnqueued)
                {
                    throw new InvalidOperationException(Resources.commandEnqueueErrorDouble);
                }
                if (device == null)
                {
                    throw new InvalidOperationException(Resources.commandEnqueueErrorNoDevice);
                }
                isEnqueued = true;
                isBroadcast = false;
                if (device.radioBase != null)
                {
                    device.radioBase.enqueueCommand(this);
                }
                else
                {
                    enqueueBroadcast();
                }
                return CommandCompletedSource.Task;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        
        private void enqueueBroadcast()
        {
            try
            {
                isBroadcast = true;
                // One answer is expected from each enabled radio base, and onAnswerReceived counts
                // them down.
                waitedAnswersCount = Core.Instance.bases.Where(b => b.isRadio && b.IsEnabled).Count();
                if (waitedAnswersCount == 0)
                {
                    // no radio base to send through: the command fails as an unanswered one does, after the answer time
                    Task.Delay(80).ContinueWith(t =>
                    {
                        isEnqueued = false;
                        onFaildAnswer();
                        CommandCompletedSource.TrySetResult(false);
                    });
                }
                // With no bases this loop enqueues nothing, so only the delayed failure above
                // finishes the command.
                ImmutableArray<Base>.Enumerator bases_enumerator = Core.Instance.bases.GetEnumerator();
                while (bases_enumerator.MoveNext())
                {
                    Base b = bases_enumerator.Current;
                    if (b.isRadio && b.IsEnabled)
                    {
                        b.enqueueCommand(this);
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
        
        /// <summary>
        /// A non-zero answer[0] means answer[1] carries a status code; other answers, and RETRY
        /// re-sends that throw, fall through to the retry and failure handling below.
        /// </summary>
        public virtual void onAnswerReceived(Base radioBase, byte[] answer)
        {
            try
            {
                if (answer[0] != 0)
                {
                    // CANCELLED is handled as a success here: the answering base becomes the
                    // device's base, so later commands go to it directly.
                    if (answer[1] == (byte)CommandErrorCode.CANCELLED)
                    {
                        device.radioBase = radioBase;
                        device.updateStatistics(true);
                        isSuccessful = true;
                        isEnqueued = false;
                        onOkAnswer(answer.Skip(2).ToArray());
                        CommandCompletedSource.TrySetResult(true);
                        return;
                    }
                    else if (answer[1] == (byte)CommandErrorCode.RETRY)
                    {
                        try
                        {
                            // If enqueueCommand throws, for instance with no base set, the
                            // exception is logged and handling continues as for a missing answer.
                            device.radioBase.enqueueCommand(this);
                            return;
                        }
                        catch (Exception e)
                        {
                            xLog.LogException(e);
                        }
                    }
                }
                if (!isBroadcast && useRetry)
                {
					// Post-increment allows retry_count_default re-sends: with 20, values 0 to 19
					// re-send, and the 21st missed answer goes on to the failure handling.
					if (wasRetried++ < retry_count_default)
					{
						try
						{
							device.radioBase.enqueueCommand(this);
							return;
						}
						catch (Exception e)
						{
							xLog.LogException(e);
						}
					}
				}
                // A broadcast ends only when every base has answered; if a success from one base
                // already set true, TrySetResult keeps it.
                if (isBroadcast)
                {
                    lock (waitedAnswersCountLocker)
                    {
                        waitedAnswersCount -= 1;
                        if (waitedAnswersCount <= 0)
                        {
							if (useRetry)
							{
								// Broadcast rounds are limited by RETRY_COUNT_ETHERNET_BROADCAST,
								// counted in the same wasRetried that the switch to broadcast
								// reset to 0.
								if (wasRetried++ < RETRY_COUNT_ETHERNET_BROADCAST)
								{
									enqueueBroadcast();
									return;
								}
							}
							device.updateStatistics(false);
                            isEnqueued = false;
                            onFaildAnswer();
                            CommandCompletedSource.TrySetResult(false);
                        }
                    }
                }
                else
                {
                    if (isBroadcastEnabled)
                    {
						// Clearing the base makes Enqueue broadcast as well, until an answer sets
						// a base again.
						device.radioBase = null;
						wasRetried = 0;
						enqueueBroadcast();
                    }
					else
					{
						device.updateStatistics(false);
						isEnqueued = false;
						onFaildAnswer();
						CommandCompletedSource.TrySetResult(false);
					}	
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }
    }
}
