/*
 * Lets any exception be shown with ex.ShowError() by passing it to ErrorWindow.
 */
using System;

namespace GALMEZO.Views
{
    public static class ErrorWindowExtentions
    {
        public static void ShowError(this Exception ex) => ErrorWindow.ShowError(ex);
    }
}
