// Small stand-in for Xceed.Wpf.Toolkit.DropDownButton (Extended WPF Toolkit), written here from its callers
// (ScriptSettingsDialogPage.xaml and the behaviours that set IsOpen), not the maker's code.
// A button showing Content; a click opens DropDownContent in a popup below it (template in Themes/Generic.xaml),
// a click outside or IsOpen = false closes it. No commands, no Opened/Closed events, no keyboard handling.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DropDownButton : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(DropDownButton),
                new PropertyMetadata(null, OnDropDownContentChanged));

        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        // The drop-down content is a logical child of the button, so it takes its DataContext and finds the names of the page.
        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            button.RemoveLogicalChild(e.OldValue);
            button.AddLogicalChild(e.NewValue);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = base.LogicalChildren;
                while (children != null && children.MoveNext())
                {
                    yield return children.Current;
                }
                if (DropDownContent != null)
                {
                    yield return DropDownContent;
                }
            }
        }
    }
}
