/*
 * A game control page whose bindings and handlers all work on the shared Core singleton. On
 * construction it picks a visual layout from the selected script's team count. The start/stop,
 * pause, resume and shuffle handlers pass straight through to Core. The round-time text box works
 * as a fixed mask: digits overwrite characters at indexes 0, 1, 3 and 4, and index 2 is always
 * skipped. The key handler and the selection handler share previouseSelection, which tells the
 * selection handler which way the caret came from. A drawn rectangle follows the caret as a custom
 * cursor.
 */
using BaseExtentionLibrary;
using GALMEZO.Core;
using GALMEZO.Core.Scripts;
using GALMEZO.Database;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALMEZO
{
    /// <summary>
    /// Interaction logic for GameMenuPage.xaml
    /// </summary>
    public partial class GameMenuPage : Page
    {
        /// <summary>
        /// Every read returns Core.Core.Instance, so this page and other pages bind to the same
        /// object.
        /// </summary>
        public Core.Core core
        {
            get { return Core.Core.Instance; }
        }

        /// <summary>
        /// Caret index before the latest move; the key handler sets it just before moving the
        /// caret, so the selection handler sees the right direction.
        /// </summary>
        private int previouseSelection;

        public GameMenuPage()
        {
            try
            {
                InitializeComponent();

                tbRoundTime.SelectionChanged += (sender, e) => MoveCustomCaret();
                tbRoundTime.LostFocus += (sender, e) => Caret.Visibility = Visibility.Hidden;
                tbRoundTime.GotFocus += (sender, e) => Caret.Visibility = Visibility.Visible;

                DataContext = core;

                // A team count outside 1 to 4 keeps the one-team layout.
                var state = "OneTeam";

                switch (core.selectedScript.teamsCount)
                {
                    case 1:
                        state = "OneTeam";
                        break;
                    case 2:
                        state = "TwoTeams";
                        break;
                    case 3:
                        state = "TreeTeams";
                        break;
                    case 4:
                        state = "FourTeams";
                        break;
                }

                VisualStateManager.GoToElementState(LayoutRoot,
                    state, true);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void MoveCustomCaret()
        {
            try
            {
                // The leading and trailing edges of the character at the caret give the
                // rectangle's left position and width, so the custom caret spans one character.
                var rect = tbRoundTime.GetRectFromCharacterIndex(tbRoundTime.CaretIndex);
                var topLeft = rect.Location;
                var topRight = tbRoundTime.GetRectFromCharacterIndex(tbRoundTime.CaretIndex, true).Location;
                // Coordinates come back infinite when no layout exists yet, and those axes are
                // left as they are.
                if (!double.IsInfinity(topLeft.X))
                {
                    Canvas.SetLeft(Caret,
                        topLeft.X);
                    Caret.Width = topRight.X - topLeft.X;
                }

                if (!double.IsInfinity(topLeft.Y))
                {
                    // The caret is a 3-pixel bar placed 15 pixels above the bottom of the
                    // character box.
                    Canvas.SetTop(Caret,
                        rect.Bottom - 15);
                    Caret.Height = 3;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private async void bStartStopGame(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button toggles: in the Game state it stops the game, and in any other state
                // it starts one.
                if (core.state == Core.Core.SystemState.Game)
                    await core.stopGameAsync();
                else
                    core.startGame();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private async void PauseGame(object sender, RoutedEventArgs e)
        {
            try
            {
                await core.PauseGameAsync();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private async void ResumeGame(object sender, RoutedEventArgs e)
        {
            try
            {
                await core.ResumeGameAsync();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void bShuffle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                core.selectedScript.shuffle();
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void tbRoundTime_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index 2 is skipped in the direction of travel. From 1 the caret jumps on to 3,
                // and from any other index it goes back to 1. Landing on 3 straight from 4 sends
                // the caret to 1. At index 5, the end of a five-character text, the caret wraps to
                // 0.
                switch (tbRoundTime.SelectionStart)
                {
                    case 2:
                        if (previouseSelection == 1)
                            tbRoundTime.SelectionStart = 3;
                        else
                            tbRoundTime.SelectionStart = 1;

                        break;
                    case 3:
                        if (previouseSelection == 4)
                            tbRoundTime.SelectionStart = 1;

                        break;
                    case 5:
                        tbRoundTime.SelectionStart = 0;
                        break;
                }

                // The selection is collapsed so that each digit replaces exactly one character.
                if (tbRoundTime.SelectionLength > 0)
                    tbRoundTime.SelectionLength = 0;

                previouseSelection = tbRoundTime.SelectionStart;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void tbRoundTime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only first presses of digit keys and the Left and Right arrows get through;
                // every other key, including Backspace and Delete, is swallowed, so the text
                // length never changes.
                if (!e.IsRepeat && ((Key.D0 <= e.Key && e.Key <= Key.D9) ||
                                    (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9) || e.Key == Key.Left ||
                                    e.Key == Key.Right))
                {
                    var m = tbRoundTime.SelectionStart;

                    // At index 3, digits 6 to 9 are rejected, which keeps the first digit of the
                    // second field at 5 or less.
                    if (m == 3)
                        if ((Key.NumPad6 <= e.Key && e.Key <= Key.NumPad9) || (Key.D6 <= e.Key && e.Key <= Key.D9))
                        {
                            e.Handled = true;
                            return;
                        }

                    if ((Key.D0 <= e.Key && e.Key <= Key.D9) || (Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9))
                    {
                        var num = '0';
                        switch (e.Key)
                        {
                            case Key.D0:
                                num = '0';
                                break;
                            case Key.D1:
                                num = '1';
                                break;
                            case Key.D2:
                                num = '2';
                                break;
                            case Key.D3:
                                num = '3';
                                break;
                            case Key.D4:
                                num = '4';
                                break;
                            case Key.D5:
                                num = '5';
                                break;
                            case Key.D6:
                                num = '6';
                                break;
                            case Key.D7:
                                num = '7';
                                break;
                            case Key.D8:
                                num = '8';
                                break;
                            case Key.D9:
                                num = '9';
                                break;
                            case Key.NumPad0:
                                num = '0';
                                break;
                            case Key.NumPad1:
                                num = '1';
                                break;
                            case Key.NumPad2:
                                num = '2';
                                break;
                            case Key.NumPad3:
                                num = '3';
                                break;
                            case Key.NumPad4:
                                num = '4';
                                break;
                            case Key.NumPad5:
                                num = '5';
                                break;
                            case Key.NumPad6:
                                num = '6';
                                break;
                            case Key.NumPad7:
                                num = '7';
                                break;
                            case Key.NumPad8:
                                num = '8';
                                break;
                            case Key.NumPad9:
                                num = '9';
                                break;
                        }

                        var index = tbRoundTime.SelectionStart;

                        // The digit overwrites the character at the caret and does not insert one,
                        // so the mask keeps its shape.
                        var builder = new System.Text.StringBuilder(tbRoundTime.Text);
                        builder[index] = num;
                        tbRoundTime.Text = builder.ToString();

                        // Marked handled so the text box does not also insert the typed character.
                        e.Handled = true;

                        // The caret moves forward past the separator, so typing at 1 lands on 3.
                        // At 4 it stays, and the next digit overwrites the last position again.
                        switch (index)
                        {
                            case 0:
                                previouseSelection = 0;
                                tbRoundTime.SelectionStart = 1;
                                break;
                            case 1:
                                previouseSelection = 1;
                                tbRoundTime.SelectionStart = 3;
                                break;
                            case 3:
                                previouseSelection = 3;
                                tbRoundTime.SelectionStart = 4;
                                break;
                            case 4:
                                break;
                        }

                        return;
                    }

                    // Arrow keys stay unhandled, so the text box moves the caret itself and the
                    // selection handler then skips index 2.
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                var obj = sender as ScrollViewer;

                // Turns the vertical wheel into horizontal scrolling: a positive delta scrolls
                // left, and anything else scrolls right.
                if (e.Delta > 0)
                    obj.LineLeft();
                else
                    obj.LineRight();
                e.Handled = true;
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Only the last character of the input is checked. A '.' is rejected when the box
                // already has one, and any other non-digit is rejected.
                if (e.Text.Last() == '.')
                {
                    if ((sender as TextBox).Text.Contains(e.Text.Last()))
                        e.Handled = true;
                }
                else if (!char.IsDigit(e.Text, e.Text.Length - 1))
                {
                    e.Handled = true;
                }
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        private void bStartStopGame_KeyDown(object sender, KeyEventArgs e)
        {
            // Space and Enter key-downs are marked handled, so handlers later in the route see
            // them as already processed.
            if (e.Key == Key.Space || e.Key == Key.Enter)
                e.Handled = true;
        }
    }
}
