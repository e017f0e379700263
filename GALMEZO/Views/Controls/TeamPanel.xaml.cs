/*
 * A user control that shows a Team and wires up its template parts. When the template is applied
 * it finds the clear, settings and add-AUL buttons, and hooks the clear button to remove all
 * devices from the bound Team. It also listens to the tunnelling PreviewKeyDown, which runs before
 * the bubbling KeyDown. On Tab, focus in PART_ListView moves from the item holding the focused
 * PART_TextBox to the next item container, wrapping around to the first.
 */
using GALMEZO.Core.Devices;
using GALMEZO.Core.Scripts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GALMEZO.Views.Controls
{
    [TemplatePart(Name = PART_Clear, Type = typeof(Button))]
    [TemplatePart(Name = PART_Settings, Type = typeof(Button))]
    [TemplatePart(Name = PART_AddAulInGame, Type = typeof(Button))]
    public class TeamPanel : UserControl
    {
        public static readonly DependencyProperty TeamProperty =
            DependencyProperty.Register("Team", typeof(Team), typeof(TeamPanel), new PropertyMetadata(null));

        [System.ComponentModel.Category("Galmezo")]
        [System.ComponentModel.DisplayName("Team")]
        public Team Team {
            get { return (Team)GetValue(TeamProperty); }
            set { SetValue(TeamProperty, value); }
        }

        private const string PART_Clear = "PART_Clear";
        private const string PART_Settings = "PART_Settings";
        private const string PART_AddAulInGame = "PART_AddAulInGame";

        private Button clearButton;
        private Button settingsButton;
        private Button addAulInGameButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            clearButton = GetTemplateChild(PART_Clear) as Button;
            settingsButton = GetTemplateChild(PART_Settings) as Button;
            addAulInGameButton = GetTemplateChild(PART_AddAulInGame) as Button;
            // Only the clear and settings buttons are required; the add-AUL button may be absent.
            // In the designer the method returns here instead of throwing, which leaves the
            // control usable with an incomplete template, but then no handlers are hooked.
            if (clearButton == null || settingsButton == null) {
                if (DesignerProperties.GetIsInDesignMode(this)) return;
                throw new InvalidOperationException(string.Format("You have missed to specify {0} or {1} or {2} in your template",
                    PART_Clear, PART_Settings, PART_AddAulInGame));
            }
            clearButton.Click += (o, e) => {
                clearPlayersInTeam();
            };
            PreviewKeyDown += TeamPanel_PreviewKeyDown;
        }

        private void clearPlayersInTeam()
        {
            // Team must be set when the clear button is clicked, because the call goes straight to
            // the bound Team.
            Team.clearDevices();
        }

        /// <summary>
        /// Returns the ID of the GameSet after the one bound to the focused PART_TextBox. It wraps
        /// to the first item's ID when that set is last or not found: with IDs 3, 7, 9, focus on 7
        /// gives 9 and focus on 9 gives 3. Returns -1 when focus is elsewhere or the list is empty.
        /// </summary>
        private int GetNextId(ListView list, ref TextBox textbox)
        {
            int nextId = -1;
            var focusedElement = Keyboard.FocusedElement;
            if (focusedElement != null && (focusedElement as Control).Name == "PART_TextBox") {
                // TextBox here is this namespace's TextBox subclass, which takes precedence over
                // the imported WPF type. So a plain WPF TextBox named PART_TextBox sets textbox to
                // null, and the Tab handler then returns early.
                textbox = focusedElement as TextBox;
                var set = (focusedElement as Control).DataContext as GameSet;
                for (int i = 0; i < list.Items.Count; i++) {
                    if (list.Items[i] as GameSet == set && i < list.Items.Count - 1) {
                        nextId = (list.Items[i + 1] as GameSet).ID;
                        break;
                    }
                }
                if (nextId == -1 && list.Items.Count > 0) {
                    nextId = (list.Items[0] as GameSet).ID;
                }
            }
            return nextId;
        }

        /// <summary>
        /// Walks up the visual tree from child until it meets a T, and returns null when it passes
        /// the root without finding one. Every ancestor passed through must be a FrameworkElement
        /// because of the cast in the recursive call.
        /// </summary>
        public T GetAncestorOfType<T>(FrameworkElement child)
            where T : FrameworkElement
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent != null && !(parent is T))
                return GetAncestorOfType<T>((FrameworkElement)parent);
            return (T)parent;
        }

        private void TeamPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab) {
                var list = GetTemplateChild("PART_ListView") as ListView;
                if (list != null) {
                    TextBox tb = null;
                    var nextId = GetNextId(list, ref tb);
                    if (tb == null) return;
                    var tbItem = GetAncestorOfType<ListViewItem>(tb);
                    int loc = 0;
                    if (tbItem != null) {
                        // IndexFromContainer gives -1 for an unknown container, so loc is then 0.
                        // For a three-item list with focus in item index 2, loc is 3;
                        // ContainerFromIndex(3) is null, so focus wraps to item 0. The same
                        // fallback is used when the next container has not been generated.
                        loc = list.ItemContainerGenerator.IndexFromContainer(tbItem) + 1;
                        var nextItem = list.ItemContainerGenerator.ContainerFromIndex(loc) as ListViewItem;
                        if (nextItem == null) {
                            nextItem = list.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
                        }
                        nextItem.Focus();
                    }
                }
            }
        }
    }
}
