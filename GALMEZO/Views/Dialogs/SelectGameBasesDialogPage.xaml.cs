/*
 * Lets the user tick game bases and then sends the sound update to the ticked ones. The
 * constructor wraps each AUL found in the core's bases list in a CheckedGameBaseWrapper. IsChecked
 * raises PropertyChanged so the view's bindings follow it, and the page is its own DataContext.
 * Write closes the dialog first and only then passes the checked bases, in list order, to the
 * core.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectGameBasesDialogPage.xaml
    /// </summary>
    public partial class SelectGameBasesDialogPage : CustomDialogPage
    {
        /// <summary>
        /// Pairs one game base with the check state the view binds to; the base is set once, in the
        /// constructor.
        /// </summary>
        public class CheckedGameBaseWrapper : INotifyPropertyChanged
        {
            private bool isChecked;
            public AUL GameBase { get; protected set; }

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    isChecked = value;
                    // Raised on every set, even when the value does not change.
                    this.NotifyPropertyChanged(PropertyChanged, nameof(IsChecked));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public CheckedGameBaseWrapper(AUL gameBase)
            {
                GameBase = gameBase;
            }
        }

        public ImmutableArray<CheckedGameBaseWrapper> GameBaseWrappers { get; protected set; }

        public SelectGameBasesDialogPage()
        {
            InitializeComponent();
            // Entries of the bases list that are not AUL are left out; the array is built once,
            // here.
            GameBaseWrappers = Core.Core.Instance.bases.OfType<AUL>().Select(b => new CheckedGameBaseWrapper(b)).ToImmutableArray();
            DataContext = this;
        }

        private async void Write_Click(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
            // Runs after the dialog has closed; with nothing ticked an empty array is passed.
            await Core.Core.Instance.updateSoundsInGameBasesAsync(GameBaseWrappers.Where(g => g.IsChecked).Select(g => g.GameBase).ToArray());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
