/*
 * Lets the user choose which game sets to send sounds to, then closes and passes the checked ones
 * to Core.Core.Instance.updateSoundsAsync. Each game set is wrapped in a CheckedGameSetWrapper
 * that holds the check state and a Visibility value. Wrappers subscribe to their game set's
 * PropertyChanged when built and are unsubscribed in OnClose, so the game sets no longer reference
 * them once the dialog closes.
 */
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using GALMEZO.Core.Sounds;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectGameSetsDialogPage.xaml
    /// </summary>
    public partial class SelectGameSetsDialogPage : CustomDialogPage
    {
        public class CheckedGameSetWrapper : INotifyPropertyChanged
        {
            private bool isChecked;
            public GameSet GameSet { get; protected set; }

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    isChecked = value;
                    this.NotifyPropertyChanged(PropertyChanged, nameof(IsChecked), nameof(Visibility));
                }
            }
            /// <summary>
            /// Visible when the set is checked or on. Only an unchecked set that is off is
            /// collapsed, so a checked set stays listed after it turns off.
            /// </summary>
            public Visibility Visibility => !isChecked && !GameSet.isOn ? Visibility.Collapsed : Visibility.Visible;

            public event PropertyChangedEventHandler PropertyChanged;

            public CheckedGameSetWrapper(GameSet gameSet)
            {
                GameSet = gameSet;
                gameSet.PropertyChanged += GameSet_PropertyChanged;
            }

            /// <summary>
            /// Internal so the dialog can detach it in OnClose. Only isOn changes are forwarded,
            /// because Visibility is the one wrapper value that depends on GameSet.
            /// </summary>
            internal void GameSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName.Equals(nameof(GameSet.isOn)))
                {
                    this.NotifyPropertyChanged(PropertyChanged, nameof(Visibility));
                }
            }
        }

        public ImmutableArray<CheckedGameSetWrapper> GameSetWrappers { get; protected set; }

        public SelectGameSetsDialogPage()
        {
            InitializeComponent();
            GameSetWrappers = Core.Core.Instance.gameSets.Select(g => new CheckedGameSetWrapper(g)).ToImmutableArray();
            DataContext = this;
        }

        public override void OnClose()
        {
            base.OnClose();
            foreach (var g in GameSetWrappers)
            {
                g.GameSet.PropertyChanged -= g.GameSet_PropertyChanged;
            }
        }

        private async void Write_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is closed before the sound update is started and awaited.
            await CloseAsync();
            await Core.Core.Instance.updateSoundsAsync(GameSetWrappers.Where(g => g.IsChecked).Select(g => g.GameSet).ToArray());
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            SetCheckStateToAll(true);
        }

        private void UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            SetCheckStateToAll(false);
        }

        /// <summary>
        /// Checking selects only game sets that are on. Unchecking clears every wrapper, including
        /// checked sets that have since turned off.
        /// </summary>
        private void SetCheckStateToAll(bool isChecked)
        {
            foreach (var g in !isChecked ? (IEnumerable<CheckedGameSetWrapper>)GameSetWrappers : GameSetWrappers.Where(g => g.GameSet.isOn))
            {
                g.IsChecked = isChecked;
            }
        }
    }
}
