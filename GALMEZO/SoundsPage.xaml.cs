/*
 * Code-behind for a page with two tabs, each bound to one of the shared SoundListWrapper instances
 * and shown in its own DataGrid. The page is its own DataContext. The current-list, grid and
 * selection properties all resolve through the selected tab, so the button handlers act on
 * whichever list is visible. Handlers forward to the wrapper's rollback, save, createNew and
 * removeSound, then adjust the grid selection. ConvertSound is a static helper that runs an
 * external converter on an audio file and returns a temporary output file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;

using GALMEZO.Core.Sounds;

using BaseExtentionLibrary;

namespace GALMEZO
{
    /// <summary>
    /// Логика взаимодействия для SoundsPage.xaml
    /// </summary>
    public partial class SoundsPage : Page 
    {
        #region Свойства для привязки данных

        public SoundListWrapper SoundsForGameSet { get { return SoundListWrapper.SoundsForGameSet; } }

        public SoundListWrapper SoundsForGameBase { get { return SoundListWrapper.SoundsForGameBase; } }

        /// <summary>
        /// Reads the wrapper from the selected tab's DataContext, so it depends on each TabItem
        /// carrying the matching wrapper.
        /// </summary>
        public SoundListWrapper CurrentSoundList
        {
            get
            {
                return (tabControl.SelectedItem as TabItem).DataContext as SoundListWrapper;
            }

        }

        /// <summary>
        /// Index 0 maps to the game-base grid and any other index to the game-set grid, so the tab
        /// order must match.
        /// </summary>
        public DataGrid CurrentDataGrid
        {
            get
            {
                return tabControl.SelectedIndex == 0 ? dgGameBaseSounds : dgGameSetSounds;
            }
        }

        /// <summary>
        /// Setting it also scrolls the item into view, so a newly added sound becomes visible.
        /// </summary>
        public Sound selectedSound 
        { 
            get 
            { 
                return CurrentDataGrid.SelectedItem as Sound;
            }

            set
            {
                CurrentDataGrid.SelectedItem = value;
                CurrentDataGrid.ScrollIntoView(value);
            }
        
        }

        /// <summary>
        /// The setter scrolls only when the index selects an item; an index of -1 clears the
        /// selection without scrolling.
        /// </summary>
        public int selectedIndex
        {

            get
            {
                return CurrentDataGrid.SelectedIndex;
            }
            set
            {
                CurrentDataGrid.SelectedIndex = value;
                if (CurrentDataGrid.SelectedItem != null)
                    CurrentDataGrid.ScrollIntoView(CurrentDataGrid.SelectedItem);
            }

        }

        #endregion

        #region Конструктор
        public SoundsPage()
        {
            InitializeComponent();
            // The page binds to its own properties, which exposes both wrappers to the XAML.
            DataContext = this;
        }
        #endregion

        #region Методы-обработчики событий

        private void Cancel_Click(object sender, RoutedEventArgs  e)
        {
            try
            {
                 CurrentSoundList.rollback();
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CurrentSoundList.save();
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        private void AddSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               selectedSound = CurrentSoundList.createNew();
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }


        /// <summary>
        /// The index is read before removal and clamped to the new last row if it now falls past
        /// the end. Removing index 4 of 5 rows leaves 4 rows, so index 3 is selected. Removing the
        /// only row gives -1, which clears the selection.
        /// </summary>
        private void RemoveSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedIndex = this.selectedIndex;
                CurrentSoundList.removeSound(selectedSound);
                if (selectedIndex >= CurrentSoundList.SoundList.Count)
                    selectedIndex = CurrentSoundList.SoundList.Count - 1;
                this.selectedIndex = selectedIndex;
            }
            catch
            {
                xLog.LogMethod(this); throw;
            }
        }

        #endregion

        #region Методы конвертации звука

        public static FileInfo ConvertSound(FileInfo source)
        {
            try
            {
                // The output goes to a new temporary name supplied by ConfigurationSettings.
                var tmpFileInfo = new FileInfo(ConfigurationSettings.generateTmpFileName());
                var sox_args = String.Format("remix 1 gain -6 rate -v -I -a {0} lowpass 6000 norm dither", 14000);
                // The converter executable is looked up under Resources, next to the entry
                // assembly.
                var entryPath = Directory.GetParent(Assembly.GetEntryAssembly().Location)?.ToString();
                var soxPath = entryPath + @"\Resources\dsp.dll";
                var sox = new System.Diagnostics.ProcessStartInfo();
                sox.CreateNoWindow = true;
                sox.UseShellExecute = false;
                sox.FileName = soxPath;
                // Builds the arguments from a verbosity flag, the quoted input and output paths,
                // the output type, and then the fixed effect chain with 14000 inserted.
                sox.Arguments = String.Format("-V4 \"{0}\" -t u1 \"{1}\" {2}", source.FullName, tmpFileInfo.FullName, sox_args);
                System.Diagnostics.Process soxConvert = new System.Diagnostics.Process();
                soxConvert.OutputDataReceived += (o, e) => { };
                soxConvert.ErrorDataReceived += (o, e) => { };
                soxConvert.StartInfo = sox;
                soxConvert.Start();
                // Blocks until the converter exits, so the conversion runs synchronously on the
                // caller's thread.
                soxConvert.WaitForExit();
                // On a nonzero exit code the output file is deleted but its FileInfo is still
                // returned, so callers must check Exists.
                if (soxConvert.ExitCode != 0) tmpFileInfo.Delete();
                soxConvert.Dispose();
                return tmpFileInfo;
            }
            catch
            {
                // Because the method is static, it logs against the page type rather than an
                // instance.
                xLog.LogMethod(typeof(SoundsPage)); throw;
            }
        }



        #endregion
    }
}
