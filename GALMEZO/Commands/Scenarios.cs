/*
 * Exposes the scenario, team, game base, printing and sharing actions as single-instance commands,
 * each reached through a static property of Scenarios that returns the nested class's Instance
 * field. Every command derives from PermissionedCommand and passes a permission value (or null) to
 * the base constructor, then repeats its null check inside OnExecute so a direct call with no
 * target returns without effect. Most commands open a dialog on the given object and, where the
 * outcome changes stored data, follow it with ConfigurationSettings.SaveScript and ReloadScript.
 * Failures are logged through xLog and rethrown, except in the two sharing commands, which show
 * the error in a window instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using BaseExtentionLibrary;
using GALMEZO;
using GALMEZO.Core.Scripts;
using GALMEZO.Core.Devices;
using GALMEZO.Views.Dialogs;
using GALMEZO.Properties;
using GALMEZO.Database;
using GALMEZO.Print;

namespace GALMEZO.Commands
{
    /// <summary>
    /// Holds no state of its own; each property returns the matching nested command's static
    /// Instance, so every binding to Scenarios.X shares one object.
    /// </summary>
    public static class Scenarios
    {
        /// <summary>
        /// Each getter returns the same object on every call, because Instance is a static readonly
        /// field set once when the nested type is initialised.
        /// </summary>
        public static Scenarios.AddCommand Add { get { return Scenarios.AddCommand.Instance; } }
        public static Scenarios.RemoveCommand Remove { get { return Scenarios.RemoveCommand.Instance; } }
        public static Scenarios.EditCommand Edit { get { return Scenarios.EditCommand.Instance; } }
        public static Scenarios.BackgroundMusicCommand BackgroundMusic { get { return Scenarios.BackgroundMusicCommand.Instance; } }
        public static Scenarios.DynamicParamsCommand DynamicParams { get { return Scenarios.DynamicParamsCommand.Instance; } }
        public static Scenarios.InfoCommand Info { get { return Scenarios.InfoCommand.Instance; } }
        public static Scenarios.TeamSettingsCommand TeamSettings { get { return Scenarios.TeamSettingsCommand.Instance; } }
        public static Scenarios.GamebaseAddAutoCommand GamebaseAddAuto { get { return Scenarios.GamebaseAddAutoCommand.Instance; } }
        public static Scenarios.GamebaseAddCommand GamebaseAdd { get { return Scenarios.GamebaseAddCommand.Instance; } }
        public static Scenarios.GamebaseEditCommand GamebaseEdit { get { return Scenarios.GamebaseEditCommand.Instance; } }
        public static Scenarios.GamebaseRemoveCommand GamebaseRemove { get { return Scenarios.GamebaseRemoveCommand.Instance; } }
        public static Scenarios.PrintGameCommand PrintGame { get { return Scenarios.PrintGameCommand.Instance; } }
        public static Scenarios.SharingFacebookGameCommand SharingFacebookGame { get { return Scenarios.SharingFacebookGameCommand.Instance; } }
        public static Scenarios.SharingVKCommand SharingVK { get { return Scenarios.SharingVKCommand.Instance; } }
        public static Scenarios.ClearNamesCommand ClearGameSetNames { get { return Scenarios.ClearNamesCommand.Instance; } }
        public static Scenarios.DynamycEditCommand DynamycEdit { get { return Scenarios.DynamycEditCommand.Instance; } }

        /// <summary>
        /// Creates a new scenario by letting the user fill in a blank Script in the settings
        /// dialog, and registers it only when the dialog is confirmed.
        /// </summary>
        public class AddCommand : PermissionedCommand<object>
        {
            /// <summary>
            /// Constructors are protected, so outside code can only use the shared Instance; the
            /// base call ties the command to the scenario create/edit/remove permission.
            /// </summary>
            protected AddCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            /// <summary>
            /// Has no OnCanExecute override, since the parameter is ignored and a fresh Script is
            /// built on each run.
            /// </summary>
            protected async override Task OnExecute(object parameter)
            {
                try
                {
                    Script NewScript = new Script();
                    // The name starts empty rather than unset so the settings dialog opens with a
                    // blank name field for the user to fill.
                    NewScript.name = string.Empty;

                    ScriptSettingsDialogPage scriptPage = new ScriptSettingsDialogPage(NewScript);
                    await scriptPage.ShowAndWaitAsync();
                    // A false Result means the dialog was cancelled; the new Script is then
                    // dropped and nothing is added, selected or reloaded.
                    if (scriptPage.Result)
                    {
                        // The script is added to Core before it is selected, so the selection
                        // points at a script already in the collection; the reload then uses the
                        // dialog's Script property.
                        Core.Core.Instance.addScripts(NewScript);
                        Core.Core.Instance.selectedScript = NewScript;
                        ConfigurationSettings.ReloadScript(scriptPage.Script);
                    }
                }
                catch
                {
                    // Records which command and method failed, then throw; rethrows the original
                    // exception with its stack trace, so callers still see the failure.
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            /// <summary>
            /// Built once on first use of the nested type; the protected constructor keeps this the
            /// only instance.
            /// </summary>
            public static readonly AddCommand Instance = new AddCommand();
        }

        /// <summary>
        /// Deletes a scenario after a yes/no confirmation.
        /// </summary>
        public class RemoveCommand : PermissionedCommand<Script>
        {
            protected RemoveCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            /// <summary>
            /// A null script disables the command, so bound buttons stay inactive when nothing is
            /// selected.
            /// </summary>
            public override bool OnCanExecute(Script parameter)
            {
                return parameter != null;
            }

            protected async override Task OnExecute(Script parameter)
            {
                try
                {
                    // Checked again here because OnExecute can be reached with a null parameter
                    // even when the can-execute check was not consulted first.
                    if (!OnCanExecute(parameter))
                    {
                        return;
                    }

                    // Only an explicit Yes removes the script; any other answer, including closing
                    // the dialog, leaves it in place.
                    var result = await QuestionDialogPage.ShowAndWaitAsync(Resources.script_RemoveTitle, Resources.script_RemoveConfirmation);
                    if (result.Result == QuestionDialogPage.Answer.Yes)
                        ConfigurationSettings.RemoveScript(parameter);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly RemoveCommand Instance = new RemoveCommand();
        }

        /// <summary>
        /// Opens the settings dialog for an existing scenario.
        /// </summary>
        public class EditCommand : PermissionedCommand<Script>
        {
            protected EditCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Script parameter)
            {
                return parameter != null;
            }

            /// <summary>
            /// Not async: Show() does not wait, so the returned task is already complete while the
            /// dialog is still open, and the command counts as finished at once.
            /// </summary>
            protected override Task OnExecute(Script parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }

                    // The dialog receives the live Script object, so any changes it applies act on
                    // that object directly, not on a copy made here.
                    ScriptSettingsDialogPage settings = new ScriptSettingsDialogPage(parameter);
                    settings.Show();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly EditCommand Instance = new EditCommand();
        }

        /// <summary>
        /// Opens the team editing dialog for the given team, under its own team-settings
        /// permission.
        /// </summary>
        public class TeamSettingsCommand : PermissionedCommand<Team>
        {
            protected TeamSettingsCommand()
                : base(Database.Permission.SCENARIOS_TEAM_SETTINGS, false)
            {
            }

            public override bool OnCanExecute(Team parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Team parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    // Returns the dialog's own task, so unlike EditCommand the command stays in
                    // progress until the user closes the dialog.
                    return new TeamEditDialogPage(parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly TeamSettingsCommand Instance = new TeamSettingsCommand();
        }

        /// <summary>
        /// Builds a new game base device for a team and opens its settings dialog; nothing is saved
        /// or reloaded here, unlike GamebaseAddAutoCommand.
        /// </summary>
        public class GamebaseAddCommand : PermissionedCommand<Team>
        {
            protected GamebaseAddCommand()
                : base(Database.Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Team parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Team parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    // The device is created for the team's script and given default rules before
                    // anything else touches it.
                    AULInGame device = new AULInGame(null, parameter.script);
                    device.rules = new AulInGameRules();
                    // The device is placed in the team before the dialog opens, so the dialog
                    // edits a device that already belongs to that team.
                    device.MoveToTeam(parameter);
                    device.Name = "aul";
                    // The device name is set to the fixed value "aul" before the user sees it in
                    // the dialog.
                    return new AulInGameSettingsDialogPage(device).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly GamebaseAddCommand Instance = new GamebaseAddCommand();
        }

        /// <summary>
        /// Opens the settings dialog for an existing game base and completes when that dialog
        /// closes.
        /// </summary>
        public class GamebaseEditCommand : PermissionedCommand<AULInGame>
        {
            protected GamebaseEditCommand()
                : base(Database.Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(AULInGame parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(AULInGame parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    return new AulInGameSettingsDialogPage(parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly GamebaseEditCommand Instance = new GamebaseEditCommand();
        }

        /// <summary>
        /// Detaches a game base from its team after confirmation and persists the change to its
        /// script.
        /// </summary>
        public class GamebaseRemoveCommand : PermissionedCommand<AULInGame>
        {
            protected GamebaseRemoveCommand()
                : base(Database.Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(AULInGame parameter)
            {
                return parameter != null;
            }

            protected async override Task OnExecute(AULInGame parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return;
                    }

                    // Anything other than Yes leaves the device attached and the script untouched.
                    var result = await QuestionDialogPage.ShowAndWaitAsync(Properties.Resources.aulInGame_deleteTitle, Properties.Resources.aulInGame_deleteConfirmation);
                    if (result.Result == QuestionDialogPage.Answer.Yes)
                    {
                        // The owning script is read before the device is detached, so the save and
                        // reload below target the script the device was in.
                        Script scr = parameter.Game;
                        parameter.MoveToTeam(null);
                        // Saving is followed by a reload so the in-memory scenario is rebuilt from
                        // the stored version after the removal.
                        ConfigurationSettings.SaveScript(scr,"");
                        ConfigurationSettings.ReloadScript(scr);
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly GamebaseRemoveCommand Instance = new GamebaseRemoveCommand();
        }

        /// <summary>
        /// Exports a game's statistics to a PDF in the temporary directory and opens it.
        /// </summary>
        public class PrintGameCommand : PermissionedCommand<Game>
        {
            /// <summary>
            /// Passes null as the permission, unlike the scenario commands above.
            /// </summary>
            protected PrintGameCommand()
                : base(null, false)
            {
            }

            public override bool OnCanExecute(Game parameter)
            {
                return parameter != null;
            }

            protected async override Task OnExecute(Game parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return;
                    }

                    // The question has an empty title; only a Yes answer produces the file.
                    var result = await QuestionDialogPage.ShowAndWaitAsync(string.Empty, Properties.Resources.questionPrintStatistics);
                    if (result.Result == QuestionDialogPage.Answer.Yes)
                    {
                        // The temporary directory is created on demand, so the print step never
                        // writes into a missing folder.
                        if (!System.IO.Directory.Exists(ConfigurationSettings.TmpDirectory))
                        {
                            System.IO.Directory.CreateDirectory(ConfigurationSettings.TmpDirectory);
                        }
                        // The name is the directory string followed directly by a
                        // year_month_day_hour_minute_second timestamp and .pdf; no separator is
                        // inserted, so TmpDirectory must already end with one, and two prints
                        // within the same second produce the same name.
                        string str = string.Format("{0}{1:yyyy_MM_dd_HH_mm_ss}.pdf", ConfigurationSettings.TmpDirectory, DateTime.Now);
                        new PrintScript(parameter).Print(str);
                        // The finished PDF path is handed to Process.Start so the system opens it
                        // with its associated viewer.
                        System.Diagnostics.Process.Start(str);
                    }
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly PrintGameCommand Instance = new PrintGameCommand();
        }

        /// <summary>
        /// Clears the entered player name on every game set held by the given Core.
        /// </summary>
        public class ClearNamesCommand : PermissionedCommand<Core.Core>
        {
            /// <summary>
            /// Also passes null as the permission.
            /// </summary>
            protected ClearNamesCommand()
                : base(null, false)
            {
            }

            public override bool OnCanExecute(Core.Core parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Core.Core parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    // ToList copies the sequence first so List.ForEach can be used; each game set
                    // gets an empty string as its entered name, and an empty collection changes
                    // nothing.
                    parameter.gameSets.ToList().ForEach(
                        g => g.enteredPlayerName = string.Empty);
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly ClearNamesCommand Instance = new ClearNamesCommand();
        }

        /// <summary>
        /// Opens the information dialog for a scenario without waiting for it to close.
        /// </summary>
        public class InfoCommand : PermissionedCommand<Script>
        {
            protected InfoCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Script parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Script parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }

                    // Shown non-modally, so the task returned next is complete while the dialog is
                    // still open.
                    InfoDialogPage settings = new InfoDialogPage(parameter);
                    settings.Show();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }
            public static readonly InfoCommand Instance = new InfoCommand();
        }

        /// <summary>
        /// Opens the background music dialog for a scenario; like EditCommand, it returns before
        /// the dialog closes.
        /// </summary>
        public class BackgroundMusicCommand : PermissionedCommand<Script>
        {
            protected BackgroundMusicCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Script parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Script parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }

                    // The dialog is handed the live Script, so changes apply to that object
                    // directly.
                    BackgroundMusicDialogPage settings = new BackgroundMusicDialogPage(parameter);
                    settings.Show();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly BackgroundMusicCommand Instance = new BackgroundMusicCommand();
        }

        /// <summary>
        /// Opens the dynamic parameters dialog for a scenario, also non-modally.
        /// </summary>
        public class DynamicParamsCommand : PermissionedCommand<Script>
        {
            protected DynamicParamsCommand()
                : base(Database.Permission.SCENARIOS_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Script parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Script parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }

                    // Same show-and-return pattern as EditCommand: the command ends while the
                    // dialog is still open.
                    DynamicParamsDialogPage settings = new DynamicParamsDialogPage(parameter);
                    settings.Show();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly DynamicParamsCommand Instance = new DynamicParamsCommand();
        }

        /// <summary>
        /// Opens the dynamic parameter dialog of a single game base, under the game base
        /// permission.
        /// </summary>
        public class DynamycEditCommand : PermissionedCommand<AULInGame>
        {
            protected DynamycEditCommand()
                : base(Database.Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(AULInGame parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(AULInGame parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    // Returns the dialog's task, so completion follows the dialog closing.
                    return new AulDynamicParamsDialogPage(parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly DynamycEditCommand Instance = new DynamycEditCommand();
        }

        /// <summary>
        /// Adds a game base to a team with default settings and stores it right away, skipping the
        /// settings dialog used by GamebaseAddCommand.
        /// </summary>
        public class GamebaseAddAutoCommand : PermissionedCommand<Team>
        {
            protected GamebaseAddAutoCommand()
                : base(Database.Permission.SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE, false)
            {
            }

            public override bool OnCanExecute(Team parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(Team parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                    {
                        return Task.FromResult(true);
                    }
                    // Same construction steps as GamebaseAddCommand: created for the team's
                    // script, given default rules, moved into the team and named "aul".
                    AULInGame device = new AULInGame(null, parameter.script);
                    device.rules = new AulInGameRules();
                    device.MoveToTeam(parameter);
                    device.Name = "aul";
                    // The save uses device.Game, read after MoveToTeam, and the reload rebuilds
                    // the scenario so the new device appears without a dialog.
                    ConfigurationSettings.SaveScript(device.Game, "");
                    ConfigurationSettings.ReloadScript(device.Game);
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this, "OnExecute");
                    throw;
                }
            }

            public static readonly GamebaseAddAutoCommand Instance = new GamebaseAddAutoCommand();
        }

        /// <summary>
        /// Posts a game's statistics to a VK community wall as an image plus the PDF document,
        /// after a confirmation dialog that also supplies the password.
        /// </summary>
        public class SharingVKCommand : PermissionedCommand<Game>
        {
            protected SharingVKCommand()
                : base(Database.Permission.SETTINGS_SHARING, false)
            {
            }

            public override bool OnCanExecute(Game parameter)
            {
                return parameter != null;
            }

            protected async override Task OnExecute(Game parameter)
            {
                // The null check sits outside the try block, so a null game returns without
                // touching BlockedError.
                if (!OnCanExecute(parameter))
                {
                    return;
                }

                try
                {
                    // BlockedError is raised for the whole upload and lowered in the finally
                    // block, whatever the outcome.
                    App.Instance.BlockedError = true;

                    // Only Yes continues; SharingVKDialogPage.Password, read below during
                    // authorisation, is used only on this path.
                    var result = await SharingVKDialogPage.ShowAndWaitAsync("VK", Properties.Resources.sharing_Question);
                    if (result.Result == QuestionDialogPage.Answer.Yes)
                    {
                        if (!System.IO.Directory.Exists(ConfigurationSettings.TmpDirectory))
                        {
                            System.IO.Directory.CreateDirectory(ConfigurationSettings.TmpDirectory);
                        }

                        // The PDF name comes from generateFileName; the image path is the same
                        // name with every "pdf" replaced by "png", so the export.pdf name yields
                        // export.png.
                        string str = ConfigurationSettings.generateFileName("export.pdf");
                        string path = str.Replace("pdf", "png");
                        new PrintScript(parameter).Print(str);

                        VkNet.VkApi api = null;
                        // The client is built with no service collection passed in, then
                        // authorised with the stored login and the password from the dialog.
                        api = new VkNet.VkApi((Microsoft.Extensions.DependencyInjection.IServiceCollection)null);
                        api.Authorize(new VkNet.Model.ApiAuthParams()
                        {
                            ApplicationId = 0,
                            Login = Properties.Settings.Default.Login,
                            Password = SharingVKDialogPage.Password,
                            Settings = VkNet.Enums.Filters.Settings.All
                        });
                        // GroupId is stored as text; Convert.ToInt32 throws on a non-numeric
                        // value, and the catch below reports it to the user.
                        int groupId = Convert.ToInt32(Properties.Settings.Default.GroupId);
                        // Separate upload servers are requested for wall photos and for documents,
                        // since each file goes to its own endpoint.
                        VkNet.Model.UploadServerInfo serverPhoto = api.Photo.GetWallUploadServer();
                        VkNet.Model.UploadServerInfo serverDoc = api.Docs.GetWallUploadServer();
                        string file = str;

                        System.Net.WebClient wc = new System.Net.WebClient();
                        // The image at the png path goes to the photo server, and the raw response
                        // is decoded as ASCII and passed to SaveWallPhoto to register it.
                        byte[] responsePhoto = wc.UploadFile(serverPhoto.UploadUrl, path);
                        var photos = api.Photo.SaveWallPhoto(Encoding.ASCII.GetString(responsePhoto));

                        // The PDF goes to the document server; the client is disposed once both
                        // uploads are done.
                        byte[] responseDoc = wc.UploadFile(serverDoc.UploadUrl, file);
                        wc.Dispose();
                        var docs = api.Docs.Save(Encoding.ASCII.GetString(responseDoc), Properties.Settings.Default.Attach, null);

                        // Only the first saved photo and the first saved document are attached to
                        // the post.
                        var attachments = new List<VkNet.Model.Attachments.MediaAttachment>();
                        attachments.Add(photos[0]);
                        attachments.Add(docs[0].Instance);
                        // The owner id is the negated group id, as VK uses negative owner ids for
                        // communities, so GroupId 123 posts to owner -123.
                        api.Wall.Post(new VkNet.Model.RequestParams.WallPostParams()
                        {
                            Message = Properties.Settings.Default.Comment,
                            Attachments = attachments,
                            OwnerId = -groupId
                        });
                        new GALMEZO.Views.SuccessWindow() { buttonTitle = { Text = Properties.Resources.success }, buttonMessage = { Text = Properties.Resources.success_message } }.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    // Any failure, from authorisation to posting, is shown in a message window
                    // with the exception text instead of being rethrown.
                    new GALMEZO.Views.MessageWindow() { buttonTitle = { Text = Properties.Resources.wrong }, buttonMessage = { Text = e.Message } }.ShowDialog();
                }
                finally
                {
                    // Runs on success, error and a declined question alike, so BlockedError never
                    // stays raised.
                    App.Instance.BlockedError = false;
                }
            }
            public static readonly SharingVKCommand Instance = new SharingVKCommand();
        }

        /// <summary>
        /// Posts a game's statistics image to a Facebook group after the user signs in through an
        /// embedded browser window.
        /// </summary>
        public class SharingFacebookGameCommand : PermissionedCommand<Game>
        {
            protected SharingFacebookGameCommand()
                : base(Database.Permission.SETTINGS_SHARING, false)
            {
            }

            public override bool OnCanExecute(Game parameter)
            {
                return parameter != null;
            }

            protected async override Task OnExecute(Database.Game parameter)
            {
                if (!OnCanExecute(parameter))
                {
                    return;
                }

                try
                {
                    App.Instance.BlockedError = true;

                    // Only Yes leads to printing and sign-in; any other answer skips straight to
                    // the finally block.
                    var result = await SharingFBDialogPage.ShowAndWaitAsync("Facebook", Properties.Resources.sharing_Question);
                    if (result.Result == QuestionDialogPage.Answer.Yes)
                    {
                        if (!System.IO.Directory.Exists(ConfigurationSettings.TmpDirectory))
                        {
                            System.IO.Directory.CreateDirectory(ConfigurationSettings.TmpDirectory);
                        }

                        string str = ConfigurationSettings.generateFileName("export.pdf");
                        string path = str.Replace("pdf", "png");
                        new PrintScript(parameter).Print(str);

                        // The application id and requested permission list go into the login URL
                        // below.
                        string id = "YOUR_FACEBOOK_APP_ID";
                        string extendedApplicationPermissions = "publish_to_groups,manage_pages,pages_messaging,publish_pages";

                        // An ExpandoObject is used because FacebookClient.GetLoginUrl reads the
                        // parameters by name; response_type token asks for the access token in the
                        // redirect.
                        dynamic loginParameters = new System.Dynamic.ExpandoObject();
                        loginParameters.client_id = id;
                        loginParameters.redirect_uri = "https://www.facebook.com/connect/login_success.html";
                        loginParameters.response_type = "token";
                        loginParameters.display = "popup";
                        // The scope entry is added only when the permission list is non-blank, so
                        // the login URL carries no scope otherwise.
                        if (!string.IsNullOrWhiteSpace(extendedApplicationPermissions))
                        {
                            loginParameters.scope = extendedApplicationPermissions;
                        }

                        var fb = new Facebook.FacebookClient();
                        var loginDialogUrl = fb.GetLoginUrl(loginParameters);

                        string gId = Properties.Settings.Default.FBGroupId;
                        string comment = Properties.Settings.Default.FBComment;
                        GALMEZO.Views.BrowserWindow browser = new GALMEZO.Views.BrowserWindow();
                        // The login page is loaded into the browser window; the dialog's result
                        // decides whether posting goes ahead.
                        browser.browser.Navigate(loginDialogUrl);
                        // Only a true dialog result continues; false or null ends the command with
                        // nothing posted.
                        if (browser.ShowDialog() == true)
                        {
                            // A second client is created with the token obtained by the browser
                            // window, since the first client was only used to build the login URL.
                            Facebook.FacebookClient newFb = new Facebook.FacebookClient(browser.Token);
                            dynamic resultAccessPhoto = new System.Dynamic.ExpandoObject();
                            resultAccessPhoto.message = comment;
                            // The png file is opened and sent as a multipart upload, with the
                            // stored comment as the photo message.
                            resultAccessPhoto.source = new Facebook.FacebookMediaStream
                            {
                                ContentType = "multipart/form-data",
                                FileName = System.IO.Path.GetFileName(path)
                            }.SetValue(System.IO.File.OpenRead(path));

                            // The photo is posted to the group's photos edge, so FBGroupId 456
                            // posts to "456/photos".
                            newFb.Post(gId + "/photos", resultAccessPhoto);
                            new GALMEZO.Views.SuccessWindow() { buttonTitle = { Text = Properties.Resources.success }, buttonMessage = { Text = Properties.Resources.success_message } }.ShowDialog();
                        }
                    }
                }
                catch (Exception e)
                {
                    // As in SharingVKCommand, errors are shown to the user here rather than logged
                    // and rethrown.
                    new GALMEZO.Views.MessageWindow() { buttonTitle = { Text = Properties.Resources.wrong }, buttonMessage = { Text = e.Message } }.ShowDialog();
                }
                finally
                {
                    // Clears BlockedError on every path that entered the try block.
                    App.Instance.BlockedError = false;
                }
            }
            public static readonly SharingFacebookGameCommand Instance = new SharingFacebookGameCommand();
        }
    }
}
