/*
 * Holds the sound-related commands as nested singletons exposed through static properties, each
 * tied to a permission constant through PermissionedCommand. The two edit commands take a
 * SoundListWrapper, call its edit method and return a completed task. The two sync commands ignore
 * their parameter and open a dialog for selecting game bases or game sets. Game-base edit and sync
 * share one permission, as do the game-set pair, so one role enables both commands of its pair.
 * Errors are logged through xLog and rethrown.
 */
using System.Threading.Tasks;
using System.Windows;
using GALMEZO.Database;
using GALMEZO.Views.Dialogs;
using DataLibrary;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using BaseExtentionLibrary;

namespace GALMEZO.Commands
{
    public static class Sounds
    {
        public static GamebasesEditCommand GamebasesEdit { get { return GamebasesEditCommand.Instance; } }
        public static GamebasesSyncCommand GamebasesSync { get { return GamebasesSyncCommand.Instance; } }
        /// <summary>
        /// Sounds.GamesetsEditCommand is a different class from MazeSettings.GamesetsEditCommand
        /// despite the shared name, so refer to either through its outer class.
        /// </summary>
        public static GamesetsEditCommand GamesetsEdit { get { return GamesetsEditCommand.Instance; } }
        public static GamesetsSyncCommand GamesetsSync { get { return GamesetsSyncCommand.Instance; } }

        public class GamebasesEditCommand : PermissionedCommand<SoundListWrapper>
        {
            public static readonly GamebasesEditCommand Instance = new GamebasesEditCommand();

            protected GamebasesEditCommand() : base(Database.Permission.SOUNDS_GAMEBASES_EDIT_AND_SYNC) { }

            public override bool OnCanExecute(SoundListWrapper parameter)
            {
                // Null is the only parameter refused, since edit needs an instance to be called
                // on.
                return parameter != null;
            }

            protected override Task OnExecute(SoundListWrapper parameter)
            {
                try
                {
                    // This is re-checked because Execute calls OnExecute without CanExecute; a
                    // null parameter yields a finished task instead of an exception.
                    if (!OnCanExecute(parameter))
                        return Task.FromResult(true);

                    // The returned task is already complete once edit returns; nothing further is
                    // awaited.
                    parameter.edit();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class GamebasesSyncCommand : PermissionedCommand<object>
        {
            public static readonly GamebasesSyncCommand Instance = new GamebasesSyncCommand();

            protected GamebasesSyncCommand() : base(Database.Permission.SOUNDS_GAMEBASES_EDIT_AND_SYNC) { }

            /// <summary>
            /// With no OnCanExecute override, the base's true applies and a null parameter is
            /// accepted, so only the permission gates this command.
            /// </summary>
            protected override Task OnExecute(object parameter)
            {
                try
                {
                    // The dialog's task is returned directly, so the command's task completes when
                    // the dialog's wait does.
                    return new SelectGameBasesDialogPage().ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class GamesetsEditCommand : PermissionedCommand<SoundListWrapper>
        {
            public static readonly GamesetsEditCommand Instance = new GamesetsEditCommand();

            protected GamesetsEditCommand() : base(Database.Permission.SOUNDS_GAMESETS_EDIT_AND_SYNC) { }

            public override bool OnCanExecute(SoundListWrapper parameter)
            {
                return parameter != null;
            }

            protected override Task OnExecute(SoundListWrapper parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return Task.FromResult(true);

                    // Same flow as the game-base edit, under the game-set permission.
                    parameter.edit();
                    return Task.FromResult(true);
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class GamesetsSyncCommand : PermissionedCommand<object>
        {
            public static readonly GamesetsSyncCommand Instance = new GamesetsSyncCommand();

            protected GamesetsSyncCommand() : base(Database.Permission.SOUNDS_GAMESETS_EDIT_AND_SYNC) { }

            protected override Task OnExecute(object parameter)
            {
                try
                {
                    // The game-set selection dialog opens regardless of the parameter, which is
                    // not used.
                    return new SelectGameSetsDialogPage().ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }
    }
}
