using System;
using System.Windows;

namespace GALMEZO.Views
{
    /// <summary>
    /// Shown while a long operation runs; disposing it closes it.
    /// </summary>
    public partial class WaitWindow : Window, IDisposable
    {
        private bool closed;

        public WaitWindow()
        {
            InitializeComponent();
            Closed += (sender, e) => closed = true;
        }

        public void Dispose()
        {
            // Dispose after the window is already closed does not close it again.
            if (!closed)
                Close();
        }
    }
}
