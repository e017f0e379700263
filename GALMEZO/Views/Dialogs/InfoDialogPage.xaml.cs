/*
 * Lets the user edit a Script's description through bindings on the Script itself. Save closes
 * after ConfigurationSettings.SaveScript, and Cancel closes after
 * ConfigurationSettings.ReloadScript.
 */
using System.Windows;
using GALMEZO.Core.Scripts;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Dialog page with the description of a scenario.
    /// </summary>
    public partial class InfoDialogPage : CustomDialogPage
    {
        public Script Script { get; protected set; }

        public InfoDialogPage(Script script)
        {
            InitializeComponent();
            Script = script;
            DataContext = Script;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ConfigurationSettings.SaveScript(Script);
            Close();
        }

        /// <summary>
        /// Calls ReloadScript rather than just closing, because the bindings have already been
        /// editing this Script object.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ConfigurationSettings.ReloadScript(Script);
            Close();
        }
    }
}
