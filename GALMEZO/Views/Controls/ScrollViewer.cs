/*
 * Extends the WPF ScrollViewer with two Thickness dependency properties, VerticalScrollBarMargin
 * and HorizontalScrollBarMargin, each defaulting to zero on all sides. The class only stores them
 * and does not apply them to its scroll bars, so they take effect only where something else reads
 * them.
 */
using System.Windows;

namespace GALMEZO.Views.Controls
{
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
        public static readonly DependencyProperty VerticalScrollBarMarginProperty
            = DependencyProperty.Register("VerticalScrollBarMargin", typeof(Thickness), typeof(ScrollViewer),
                                            new PropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty HorizontalScrollBarMarginProperty
            = DependencyProperty.Register("HorizontalScrollBarMargin", typeof(Thickness), typeof(ScrollViewer),
                                            new PropertyMetadata(new Thickness(0)));

        public Thickness VerticalScrollBarMargin {
            get { return (Thickness)GetValue(VerticalScrollBarMarginProperty); }
            set { SetValue(VerticalScrollBarMarginProperty, value); }
        }
        public Thickness HorizontalScrollBarMargin {
            get { return (Thickness)GetValue(HorizontalScrollBarMarginProperty); }
            set { SetValue(HorizontalScrollBarMarginProperty, value); }
        }
    }
}
