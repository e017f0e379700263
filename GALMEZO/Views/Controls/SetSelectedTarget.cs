/*
 * Lets a user pick a target from a drop-down and assign it to a target receiver. On left mouse
 * button up, it climbs the visual tree from the clicked element until it finds one of two things:
 * a ContentPresenter showing an ITarget, or the list item whose text is the selected-by-tag label.
 * It checks that the target fits the receiver, assigns it and closes DropDownButton. A failed
 * check ends the walk with no assignment, and the drop-down stays open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using GALMEZO.Core.Scripts;
using GALMEZO.Properties;

namespace GALMEZO.Views.Controls
{
    public class SetSelectedTarget : Behavior<UIElement>
    {
        [Category("Galmezo")]
        [DisplayName("Target receiver")]
        public ITargetInfo TargetReceiver
        {
            get { return (ITargetInfo)GetValue(TargetReceiverProperty); }
            set { SetValue(TargetReceiverProperty, value); }
        }
        public static readonly DependencyProperty TargetReceiverProperty = DependencyProperty.Register(nameof(TargetReceiver), typeof(ITargetInfo), typeof(SetSelectedTarget), new PropertyMetadata(null));

        [Category("Galmezo")]
        [DisplayName("Drop Down Button")]
        public DropDownButton DropDownButton
        {
            get { return (DropDownButton)GetValue(DropDownButtonProperty); }
            set { SetValue(DropDownButtonProperty, value); }
        }
        public static readonly DependencyProperty DropDownButtonProperty = DependencyProperty.Register(nameof(DropDownButton), typeof(DropDownButton), typeof(SetSelectedTarget), new PropertyMetadata(null));
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element that was hit, such as text inside an item
            // template. The loop climbs through parents until it finds a recognised container or
            // reaches the root.
            DependencyObject item = e.OriginalSource as DependencyObject;
            while (item != null)
            {
                if ((item as ContentPresenter)?.Content is ITarget)
                {
                    ITarget t = (item as ContentPresenter)?.Content as ITarget;
                    // targetResultType limits the value type a target may produce. When it is
                    // null, any value type passes this check.
                    if (TargetReceiver.targetResultType != null && !TargetReceiver.targetResultType.IsAssignableFrom(t.GetValueType()))
                        break;

                    // Reflection reads the declared type of the receiver's own target property, so
                    // each receiver class decides which target classes it accepts. A target of the
                    // wrong class is turned away here instead of at assignment.
                    if (
                        !TargetReceiver.GetType()
                            .GetProperty("target")
                            .PropertyType.IsAssignableFrom(t.GetType())
                        )
                        break;

                    TargetReceiver.target = t;
                    DropDownButton.IsOpen = false;
                    break;
                }
                else if (item is ListViewItem && (item as ListViewItem).Content.Equals(Resources.scripts_Target_SelectedByTag))
                {
                    // The tag entry is identified by its displayed content matching the localized
                    // selected-by-tag resource. Its DataContext holds the target to wrap.
                    ITarget t = (item as ListViewItem).DataContext as ITarget;
                    if (TargetReceiver.targetResultType != null && !TargetReceiver.targetResultType.IsAssignableFrom(t.GetValueType()))
                        break;

                    // The value type is only known at run time, so SelectedByTagTarget is built by
                    // reflection. Example: if GetValueType returns int, the code finds
                    // SelectedByTagTarget<int>'s constructor that takes a
                    // CustomIEnumerableTarget<int> and invokes it with t.
                    TargetReceiver.target = typeof(SelectedByTagTarget<>).MakeGenericType(t.GetValueType()).GetConstructor(new Type[]
                    {
                        typeof(CustomIEnumerableTarget<>).MakeGenericType(t.GetValueType())
                    }).Invoke(new object[]
                    {
                        t
                    }) as ITarget;
                    DropDownButton.IsOpen = false;
                    break;
                }
                // Climbs to the visual parent. The loop ends when the root's parent comes back
                // null, having found nothing to assign.
                item = VisualTreeHelper.GetParent(item);
            }
        }
    }
}
