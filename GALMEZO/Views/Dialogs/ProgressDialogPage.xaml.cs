/*
 * Shows progress of a long operation as a message, a whole-number percentage and a bar value
 * scaled to double.MaxValue, and lets the user cancel. Callers either report absolute progress
 * with updateProgress or add fractions of the whole with updateProgressIncremental. They should
 * watch CancellationToken, which is cancelled when the dialog's close button is pressed.
 */
using BaseExtentionLibrary.Extentions;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace GALMEZO.Views.Dialogs
{
    public partial class ProgressDialogPage : CustomDialogPage, INotifyPropertyChanged
    {
        private ulong _percentage;
        private double _valuePercentage;

        public ulong percentage
        {
            get => _percentage;
            set
            {
                _percentage = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(percentage));
            }
        }

        public double valuePercentage
        {
            get => _valuePercentage;
            set
            {
                _valuePercentage = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(valuePercentage));
            }
        }

        private string _message;

        public string message
        {
            get => _message;
            set
            {
                _message = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(message));
            }
        }

        public double maxValue => double.MaxValue;
        private bool _isIndeterminate;

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set
            {
                _isIndeterminate = value;
                this.NotifyPropertyChanged(PropertyChanged, nameof(IsIndeterminate));
            }
        }

        public CancellationToken CancellationToken => CancellationTokenSource.Token;

        protected CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        public ProgressDialogPage()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Scales value against maxValue. For example, value 25 with maxValue 100 gives percentage
        /// 25 and a bar value of a quarter of double.MaxValue. The message is replaced on every
        /// call, null included.
        /// </summary>
        public void updateProgress(double value, double maxValue, string message)
        {
            valuePercentage = this.maxValue / maxValue * value;
            percentage = (ulong)(value * 100.0 / maxValue);
            this.message = message;
        }

        /// <summary>
        /// value is a fraction of the whole that is added to the running bar value, so two calls
        /// with 0.1 give percentage 20. A null message keeps the current text.
        /// </summary>
        public void updateProgressIncremental(double value, string message)
        {
            valuePercentage += maxValue * value;
            percentage = (ulong)(valuePercentage / maxValue * 100);
            if (message != null)
            {
                this.message = message;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The token is cancelled before the dialog closes, so work observing CancellationToken
            // sees the cancellation.
            CancellationTokenSource?.Cancel();
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
