/*
 * A settings page with no logic of its own; its bindings read the shared Core singleton, which
 * becomes the DataContext once the XAML is loaded.
 */
using BaseExtentionLibrary;
using GALMEZO.Core.Scripts;
using GALMEZO.Database;
using System.Windows.Controls;

namespace GALMEZO
{
    /// <summary>
    /// Interaction logic for MazeSettingsPage.xaml
    /// </summary>
    public partial class MazeSettingsPage : Page
    {
        public Core.Core core
        {
            get { return Core.Core.Instance; }
        }

        public MazeSettingsPage()
        {
            InitializeComponent();

            DataContext = core;
        }
    }
}
