/*
 * Crash dialog opened through ShowError with the exception that stopped the application.
 * prepareJson gathers an id, app type, UTC timestamp, app and database versions, the nested
 * exception chain and the base64 log file into one JSON string. The send handler posts that string
 * to a crash-report server with a hash header; the save handler zips it with an info file into a
 * user-chosen .erp file. The window can also restart or shut down the application, and it can
 * restore a database or scenarios backup after confirmation. Most members log their own name
 * through XLog before rethrowing, so failures still reach the caller.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Net.Http;
using Newtonsoft.Json.Linq;

using System.IO.Compression;
using XLog = BaseExtentionLibrary.xLog;
using GALMEZO.Properties;
using System.Reflection;
using BaseExtentionLibrary;

namespace GALMEZO.Views
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        /// <summary>
        /// The constructor is private, so this is the entry point; it returns ShowDialog's nullable
        /// result. The catch only logs and then rethrows.
        /// </summary>
        public static bool? ShowError(Exception exception)
        {
            try
            {
                return new ErrorWindow() { Exception = exception }.ShowDialog();
            }
            catch
            {
                XLog.LogMethod(typeof(ErrorWindow), "ShowError");
                throw;
            }
        }
        /// <summary>
        /// Fixed identifier sent in each report.
        /// </summary>
        public string AppType => "Galmezo";
        public Exception Exception { get; protected set; }
        public Version AppVersion
        {
            get
            {
                // Version of the assembly that contains this window.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
        public long DBVersion
        {
            get
            {
                return Database.Migration.LastReadedDatabaseVersion;
            }
        }
        public string Log
        {
            get
            {
                // The whole log file is read again on each access, then UTF-8 encoded and
                // converted to base64 so it fits in one JSON string. If the file is missing,
                // reading throws. The send handler then shows the no-connection state, and the
                // save handler shows the exception message.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(System.IO.File.ReadAllText(XLog.LogFilePath + XLog.LogFileName)));
            }
        }
        /// <summary>
        /// Both values are fixed when the window is built, so every report sent or saved from one
        /// window shares them. The proposed file name is also taken from RequestDate.
        /// </summary>
        public Guid Id { get; protected set; } = Guid.NewGuid();
        public DateTime RequestDate { get; protected set; } = DateTime.Now;
        private ErrorWindow()
        {
            InitializeComponent();
            this.ShowActivated = true;
            // Lets the user pick one of the singleton's backup items for
            // ButtonRestoreFromBackup_Click.
            this.cbBackups.ItemsSource = RegularDatabaseBackup.Instance.BackupModel.Items;
        }
        /// <summary>
        /// The JSON is rebuilt on each call, so the log and exception data are read fresh each
        /// time. RequestDate is sent as UTC ticks, which are 100-nanosecond intervals since year 1,
        /// rather than as local text.
        /// </summary>
        protected string prepareJson()
        {
            try
            {
                return new JObject()
                {
                    ["Id"] = Id,
                    ["AppType"] = AppType,
                    ["RequestDate"] = RequestDate.ToUniversalTime().Ticks,
                    ["AppVersion"] = AppVersion.ToString(),
                    ["DBVersion"] = DBVersion.ToString(),
                    ["Exception"] = getExceptionInJson(Exception),
                    ["Log"] = Log
                }.ToString();
            }
            catch
            {
                XLog.LogMethod(this, "prepareJson");
                throw;
            }
        }
        /// <summary>
        /// Recursion follows InnerException until it reaches null. For an exception A wrapping B,
        /// the result is A's object, whose InnerException holds B's object, whose InnerException is
        /// null. TargetSite can be null, hence the null-conditional ToString.
        /// </summary>
        protected JObject getExceptionInJson(Exception e)
        {
            try
            {
                if (e == null)
                    return null;
                else
                    return
                        new JObject()
                        {
                            ["HelpLink"] = e.HelpLink,
                            ["HResult"] = e.HResult,
                            ["Message"] = e.Message,
                            ["Source"] = e.Source,
                            ["StackTrace"] = e.StackTrace,
                            ["TargetSite"] = e.TargetSite?.ToString(),
                            ["InnerException"] = getExceptionInJson(e.InnerException)
                        };
            }
            catch
            {
                XLog.LogMethod(this, "getExceptionInJson");
                throw;
            }
        }
        protected void shutdown()
        {
            try
            {
                Application.Current.Shutdown();
            }
            catch
            {
                XLog.LogMethod(this, "shutdown");
                throw;
            }
        }
        /// <summary>
        /// The WinForms Restart call runs first, and the WPF Application is then shut down
        /// explicitly through shutdown().
        /// </summary>
        protected void restart()
        {
            try
            {
                System.Windows.Forms.Application.Restart();
                shutdown();
            }
            catch
            {
                XLog.LogMethod(this, "restart");
                throw;
            }
        }

        private void ButtonRestart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                restart();
            }
            catch
            {
                XLog.LogMethod(this, "ButtonRestart_Click");
                throw;
            }
        }
        /// <summary>
        /// Disabling all three buttons keeps a second click from starting another send, save or
        /// restart while the request is awaited.
        /// </summary>
        private async void ButtonSendReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ButtonRestart.IsEnabled = false;
                ButtonSaveReport.IsEnabled = false;
                ButtonSendReport.IsEnabled = false;

                progressBar.IsIndeterminate = true;
                progressBar.Visibility = System.Windows.Visibility.Visible;

                StatusText.Text = Properties.Resources.errorWindow_Progress_PrepareReport;
                StatusText.Visibility = System.Windows.Visibility.Visible;

                string requestNumber = string.Empty;
                try
                {
                    string json = prepareJson();
                    // The hash covers the exact UTF-8 bytes that are posted, so the same json
                    // string must feed both the hash and the content.
                    string crc = Cryptography.ComputeHashBase64String(Encoding.UTF8.GetBytes(json));

                    StringContent content = new StringContent(json, Encoding.UTF8);
                    content.Headers.Add("CRC", crc);
                    // The licence key travels as a header that identifies the client.
                    content.Headers.Add("UniqueClientId", GlobalSettings.Instance.LicenceKey);

                    StatusText.Text = Properties.Resources.errorWindow_Progress_SendReport;

                    // The URL comes from application settings.
                    var response = await new HttpClient().PostAsync(Properties.Settings.Default.CrashReportServerUrl, content);
                    // A non-success status throws here. The inner catch swallows it, which leads
                    // to the failure branch below.
                    response.EnsureSuccessStatusCode();

                    JObject result = JObject.Parse(Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync()));
                    // A request number is taken only when Status is exactly "ok". Another status,
                    // a missing field or unparsable JSON leaves requestNumber empty.
                    if ((string)result["Status"] == "ok")
                        requestNumber = result["Result"].ToString();
                }
                catch
                {
                    //no processing
                }
                finally
                {
                    // An empty number counts as failure whatever the cause: network error, server
                    // error or a malformed reply. Each cause shows the same no-connection text,
                    // and the buttons are re-enabled so the user can try again.
                    if (string.IsNullOrWhiteSpace(requestNumber))
                    {
                        ButtonRestart.IsEnabled = true;
                        ButtonSaveReport.IsEnabled = true;
                        ButtonSendReport.IsEnabled = true;

                        progressBar.IsIndeterminate = false;
                        progressBar.Value = 0;
                        progressBar.Visibility = System.Windows.Visibility.Visible;

                        StatusText.Text = Properties.Resources.errorWindow_Progress_NoConnection;
                        StatusText.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // On success the window switches to the sent state and shows the server's
                        // request number. The send button is hidden so the same report cannot be
                        // posted twice from this window.
                        MainMessageText1.Visibility = System.Windows.Visibility.Collapsed;
                        MainMessageText2.Visibility = System.Windows.Visibility.Visible;

                        RequestNumberText.Text = requestNumber;

                        RedSign.Visibility = System.Windows.Visibility.Collapsed;
                        WhiteSmile.Visibility = System.Windows.Visibility.Visible;

                        TitleText.Text = Properties.Resources.errorWindow_ReportSent.ToUpper();

                        ButtonRestart.IsEnabled = true;
                        ButtonSaveReport.IsEnabled = true;
                        ButtonSendReport.IsEnabled = true;
                        ButtonSendReport.Visibility = System.Windows.Visibility.Collapsed;

                        progressBar.Visibility = System.Windows.Visibility.Collapsed;
                        StatusText.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch
            {
                XLog.LogMethod(this, "ButtonSendReport_Click");
                throw;
            }
        }

        private void ButtonSaveReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ButtonRestart.IsEnabled = false;
                ButtonSaveReport.IsEnabled = false;
                ButtonSendReport.IsEnabled = false;

                progressBar.IsIndeterminate = true;
                progressBar.Value = 0;
                progressBar.Visibility = System.Windows.Visibility.Visible;

                StatusText.Text = Properties.Resources.errorWindow_Progress_PrepareReport;
                StatusText.Visibility = System.Windows.Visibility.Visible;

                try
                {
                    System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                    dialog.Filter = Properties.Resources.errorWindow_FilesFilter;
                    dialog.FilterIndex = 1;
                    dialog.AddExtension = true;
                    dialog.DefaultExt = "erp";
                    dialog.CreatePrompt = false;
                    dialog.OverwritePrompt = true;

                    // The pattern gives year, month, day, 'T', hour and minute joined by
                    // underscores, with no characters that are invalid in file names. Reports made
                    // within the same minute therefore get the same proposed name, and
                    // OverwritePrompt asks before replacing an existing file.
                    dialog.FileName = $"Error_{RequestDate.ToString("yyyy_MM_ddTHH_mm")}.erp";

                    // On cancel nothing is written, and the finally block re-enables the buttons.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string json = prepareJson();
                        string crc = Cryptography.ComputeHashBase64String(Encoding.UTF8.GetBytes(json));

                        StatusText.Text = Properties.Resources.errorWindow_Progress_SavingReport;

                        // A fresh GUID-named subdirectory means the zip holds only this save's two
                        // files, and AppendAllText creates json.txt from empty.
                        string tmpDir = System.IO.Path.Combine(ConfigurationSettings.TmpDirectory, Guid.NewGuid().ToString());

                        if (!System.IO.Directory.Exists(tmpDir))
                            System.IO.Directory.CreateDirectory(tmpDir);

                        System.IO.File.AppendAllText(System.IO.Path.Combine(tmpDir, "json.txt"), json, Encoding.UTF8);
                        // info.txt holds three lines: the fixed marker "v2.1", the hash of
                        // json.txt's text and the licence key.
                        System.IO.File.AppendAllLines(System.IO.Path.Combine(tmpDir, "info.txt"), new string[]
                        {
                            "v2.1",
                            crc,
                            GlobalSettings.Instance.LicenceKey
                        }, Encoding.UTF8);

                        // ZipFile.CreateFromDirectory throws when the destination already exists,
                        // so the file the user agreed to overwrite is removed first. File.Delete
                        // does nothing when the file is missing.
                        System.IO.File.Delete(dialog.FileName);
                        System.IO.Compression.ZipFile.CreateFromDirectory(tmpDir, dialog.FileName);

                        StatusText.Text = Properties.Resources.errorWindow_Progress_SuccessSavingReport;
                        progressBar.Value = progressBar.Maximum;
                    }
                }
                catch (Exception x)
                {
                    // Any failure while hashing, writing, zipping or reading the log is shown to
                    // the user and not rethrown.
                    StatusText.Text = x.Message;
                }
                finally
                {
                    ButtonRestart.IsEnabled = true;
                    ButtonSaveReport.IsEnabled = true;
                    ButtonSendReport.IsEnabled = true;

                    progressBar.IsIndeterminate = false;
                    progressBar.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch
            {
                XLog.LogMethod(this, "ButtonSaveReport_Click");
                throw;
            }
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                shutdown();
            }
            catch
            {
                XLog.LogMethod(this, "ButtonClose_Click");
                throw;
            }
        }
        
        private void ButtonRestoreFromBackup_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when nothing is chosen, and RestoreFromBackup then returns
            // false without asking.
            RestoreFromBackup(this, cbBackups.SelectedItem as RegularDatabaseBackupItem);
        }

        /// <summary>
        /// Returns true only when the user confirms and Restore has been called. A null backup, a
        /// type other than Database or Scenarios, or a declined dialog returns false. The method is
        /// static and takes the owner as a parameter so other windows can call it.
        /// </summary>
        internal static bool RestoreFromBackup(Window owner, RegularDatabaseBackupItem backup)
        {
            if (backup == null)
                return false;

            string title, message, additionalMessage;

            if (backup.Type == RegularDatabaseBackupItemType.Database)
            {
                title = Properties.Resources.DatabaseRestoreTitle;
                message = Properties.Resources.DatabaseRestoreMessage;
                additionalMessage = Properties.Resources.DatabaseOverwrittenMessage;
            }
            else if (backup.Type == RegularDatabaseBackupItemType.Scenarios)
            {
                title = Properties.Resources.ScenariosRestoreTitle;
                message = Properties.Resources.ScenariosRestoreMessage;
                additionalMessage = Properties.Resources.ScenariosOverwrittenMessage;
            }
            else
                return false;

            // Setting Owner ties the modal confirmation to the calling window.
            var result = new DbRestoreConfirmationWindow(title, message, additionalMessage)
            { Owner = owner }.ShowDialog();

            if (result == true)
            {
                // Restore has no catch around it, so its exceptions propagate to the caller.
                RegularDatabaseBackup.Instance.Restore(backup);
            }
            return result == true;
        }
    }
}
