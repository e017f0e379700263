/*
 * A subclass of the WPF progress bar with no added members.
 */
namespace GALMEZO.Views.Controls
{
    public class ProgressBar : System.Windows.Controls.ProgressBar
    {

    }
}
