/*
 * Lets the user edit a Script's dynamic parameters, with the Script itself as the data context.
 * Save passes it to ConfigurationSettings.SaveScript, and Cancel passes it to ReloadScript; both
 * then close the page.
 */
using System.Windows;
using GALMEZO.Core.Scripts;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Dialog page with the dynamic parameters of a scenario.
    /// </summary>
    public partial class DynamicParamsDialogPage : CustomDialogPage
    {
        public Script Script { get; protected set; }

        public DynamicParamsDialogPage(Script script)
        {
            InitializeComponent();
            Script = script;
            // Set after Script is assigned; before that, the property is still null.
            DataContext = Script;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ConfigurationSettings.SaveScript(Script);
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ConfigurationSettings.ReloadScript(Script);
            Close();
        }
    }
}
