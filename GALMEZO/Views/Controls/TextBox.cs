/*
 * A WPF TextBox with one extra string dependency property, Hint, which defaults to an empty
 * string. The class stores it but never reads it itself.
 */
using System.Windows;

namespace GALMEZO.Views.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty HintProperty =
                DependencyProperty.Register("Hint", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty));

        public string Hint {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }
    }
}
