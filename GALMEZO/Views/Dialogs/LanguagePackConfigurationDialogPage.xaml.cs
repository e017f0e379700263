/*
 * Asks which language pack to install and which sound groups to include. ShowAndWaitAsync builds
 * the page, shows it and returns its Config after it closes: the filled-in configuration on
 * Install, or null on Close. The offered languages and the default folder come from
 * GlobalSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BaseExtentionLibrary.Extentions;
using DocLibrary;
using Newtonsoft.Json;
using GALMEZO.Core;
using GALMEZO.Properties;

namespace GALMEZO.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для LanguagePackConfigurationDialogPage.xaml
    /// </summary>
    public partial class LanguagePackConfigurationDialogPage : CustomDialogPage
    {
        /// <summary>
        /// Protected: outside code gets the result through ShowAndWaitAsync.
        /// </summary>
        protected LanguagePackConfigurationDialogPage()
        {
            InitializeComponent();
            Dictionary<string, string> Languages = new Dictionary<string, string>();
            Languages.Add("en", Properties.Resources.pageSettingsLanguageEnglish);
            // Russian is offered unless the build is English-only. The sorted dictionary orders
            // entries by key, so "en" comes before "ru".
            if (GlobalSettings.IsOnlyEnglishVersion == false)
                Languages.Add("ru", Properties.Resources.pageSettingsLanguageRussian);
            this.Languages = Languages.ToImmutableSortedDictionary();

            // Defaults are the English folder with all three sound groups enabled. The folder
            // switches to "ru" when the app language is Russian.
            Config = new LanguagePackConfiguration()
            {
                Folder = "en",
                IsArenaSoundsEnabled = true,
                IsGamebasesSoundsEnabled = true,
                IsGamesetsSoundsEnabled = true
            };
            if (GlobalSettings.Instance.Language == "ru")
                Config.Folder = "ru";
            this.DataContext = this;
        }

        public ImmutableSortedDictionary<string, string> Languages { get; private set; }

        public static async Task<LanguagePackConfiguration> ShowAndWaitAsync()
        {
            LanguagePackConfigurationDialogPage dialog = new LanguagePackConfigurationDialogPage();
            // The cast selects the base class's instance ShowAndWaitAsync, which this class hides
            // with its static method of the same name.
            await ((MainWindow.CustomDialogPage)dialog).ShowAndWaitAsync();
            return dialog.Config;
        }
        public LanguagePackConfiguration Config { get; protected set; }

        private async void Install_Click(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }

        private async void Close_Click(object sender, RoutedEventArgs e)
        {
            // Null tells the caller of ShowAndWaitAsync that the dialog was dismissed.
            Config = null;
            await CloseAsync();
        }

        public class LanguagePackConfiguration
        {
            public string Folder { get; set; }
            public bool IsArenaSoundsEnabled { get; set; }
            public bool IsGamesetsSoundsEnabled { get; set; }
            public bool IsGamebasesSoundsEnabled { get; set; }
        }
    }
}
