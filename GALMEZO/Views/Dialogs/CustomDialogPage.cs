/*
 * Dialog base for these pages, adding nothing to MainWindow.CustomDialogPage.
 */
namespace GALMEZO.Views.Dialogs
{
    public class CustomDialogPage : MainWindow.CustomDialogPage
    {
        
    }
}
