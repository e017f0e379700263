/*
 * Groups the maze-settings commands as nested singletons. Each is tied to one permission constant
 * through PermissionedCommand and reached through a static property. The radio-base commands take
 * a Base and either write its enabled flag to the database or open an edit dialog. The game-set
 * commands take a Device and open dialogs, and the number-change command also sends the new number
 * to the device and then polls until the device at that number reports on. Every OnExecute
 * re-checks OnCanExecute, so a null parameter ends the call quietly, and every failure is logged
 * with xLog and rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using GALMEZO.Database;
using GALMEZO.Views.Dialogs;
using DataLibrary;
using System.Threading;
using System.Threading.Tasks;
using GALMEZO.Core;
using GALMEZO.Core.Devices;
using System.Collections.Immutable;
using BaseExtentionLibrary;
using GALMEZO.Properties;

namespace GALMEZO.Commands
{
    public static class MazeSettings
    {
        /// <summary>
        /// Each property hands out the one instance its nested class creates. Because the
        /// constructors are protected, other code reuses these objects instead of building new
        /// commands.
        /// </summary>
        public static NetDevicesSwitchCommand NetDevicesSwitch { get { return NetDevicesSwitchCommand.Instance; } }
        public static NetDevicesEditCommand NetDevicesEdit { get { return NetDevicesEditCommand.Instance; } }
        public static GamesetsEditCommand GamesetsEdit { get { return GamesetsEditCommand.Instance; } }
        public static GamesetsChangeNumberCommand GamesetsChangeNumber { get { return GamesetsChangeNumberCommand.Instance; } }
        public static DemoGlowSettingsCommand DemoGlowSettingsShow { get { return DemoGlowSettingsCommand.Instance; } }

        public class NetDevicesSwitchCommand : PermissionedCommand<Base>
        {
            public static readonly NetDevicesSwitchCommand Instance = new NetDevicesSwitchCommand();

            /// <summary>
            /// The permission constant becomes the role that the base class demands before enabling
            /// or running the command.
            /// </summary>
            protected NetDevicesSwitchCommand() : base(Database.Permission.MAZESETTINGS_NET_DEVICES_ON_AND_OFF) { }

            public override bool OnCanExecute(Base parameter)
            {
                // Null is the only parameter refused here; the base class also requires its cached
                // permission demand to have succeeded.
                return parameter != null;
            }

            protected override async Task OnExecute(Base parameter)
            {
                try
                {
                    // This is re-checked because Execute calls OnExecute directly, without
                    // consulting CanExecute first.
                    if (!OnCanExecute(parameter))
                        return;

                    // The lookup and the flag change run inside the callback given to
                    // DatabaseContext.BeginTransactionAndSaveAsync, so no separate save call
                    // appears here.
                    await DatabaseContext.BeginTransactionAndSaveAsync(db =>
                    {
                        // Serial numbers are matched as BitConverter text, which is uppercase hex
                        // pairs joined by hyphens: bytes 0x0A, 0x1B become "0A-1B".
                        var serialNumber = BitConverter.ToString(parameter.serialNumber);
                        // First throws InvalidOperationException when no radio base has this
                        // serial, and the outer catch logs and rethrows it.
                        var radioBase = db.Radiobases.First(r => r.SerialNumber == serialNumber);

                        // This copies the flag already held by the Base; the command does not flip
                        // it, so the caller must set IsEnabled before executing.
                        radioBase.IsEnabled = parameter.IsEnabled;
                    });
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class NetDevicesEditCommand : PermissionedCommand<Base>
        {
            public static readonly NetDevicesEditCommand Instance = new NetDevicesEditCommand();

            protected NetDevicesEditCommand() : base(Database.Permission.MAZESETTINGS_NET_DEVICES_EDIT) { }

            public override bool OnCanExecute(Base parameter)
            {
                return parameter != null;
            }

            protected override async Task OnExecute(Base parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return;

                    // The base's name is used as the dialog title, and the call completes only
                    // when the dialog closes.
                    await new RadioBaseEditDialogPage(parameter.name, parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class GamesetsEditCommand : PermissionedCommand<Device>
        {
            public static readonly GamesetsEditCommand Instance = new GamesetsEditCommand();

            protected GamesetsEditCommand() : base(Database.Permission.MAZESETTINGS_GAMESETS_EDIT) { }

            public override bool OnCanExecute(Device parameter)
            {
                return parameter != null;
            }

            protected override async Task OnExecute(Device parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return;

                    // The title is the resource format string filled with the device's
                    // userFriendlyID.
                    await new DeviceGameSetEditDialogPage(string.Format(Resources.dialogDeviceGameSet_Title, parameter.userFriendlyID), parameter).ShowAndWaitAsync();
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class GamesetsChangeNumberCommand : PermissionedCommand<Device>
        {
            public static readonly GamesetsChangeNumberCommand Instance = new GamesetsChangeNumberCommand();

            protected GamesetsChangeNumberCommand() : base(Database.Permission.MAZESETTINGS_GAMESETS_CHANGE_NUMBER) { }

            public override bool OnCanExecute(Device parameter)
            {
                return parameter != null;
            }

            protected override async Task OnExecute(Device parameter)
            {
                try
                {
                    if (!OnCanExecute(parameter))
                        return;

                    // The change is refused when signal quality is below 70, voltage percentage is
                    // below 50, the device is in loader mode, or the count of game sets that are
                    // on is anything but exactly one. For example, signalQuality 69, or two game
                    // sets on, shows the error dialog and returns.
                    if (
                        parameter.signalQuality < 70 ||
                        parameter.voltagePercentage < 50 ||
                        parameter.isInLoaderMode ||
                        Core.Core.Instance.gameSets.Count(g => g.isOn) != 1)
                    {

                        await new ErrorDialogPage(Resources.dialogGameSetChangeNumber_Message_Unavailable).ShowAndWaitAsync();
                        return;
                    }

                    string title = string.Format(Resources.dialogDeviceGameSet_Title, parameter.userFriendlyID);

                    var dialog = new GameSetChangeNumberDialogPage(title, parameter);

                    await dialog.ShowAndWaitAsync();

                    // newNumber stays null when the dialog closes without a chosen number, and
                    // then nothing further happens.
                    if (dialog.newNumber != null)
                    {
                        // The dialog is shown without awaiting, so the steps below run while it is
                        // open, and its CancellationToken lets the user abort them.
                        var progressDialog = new ProgressDialogPage();
                        progressDialog.IsIndeterminate = true;
                        progressDialog.Show();

                        try
                        {
                            // changeNumberAsync is called on GameSet, hence the cast of the Device
                            // parameter.
                            var device = parameter as GameSet;

                            await device.changeNumberAsync(dialog.newNumber.Value, progressDialog.CancellationToken);

                            // If the user cancelled during the change, this throws
                            // OperationCanceledException and skips the wait below. The finally
                            // block still closes the dialog, and the outer catch logs and
                            // rethrows.
                            progressDialog.CancellationToken.ThrowIfCancellationRequested();

                            var cancellationTokenSource = new CancellationTokenSource();

                            // Reloading starts without await and with its own token, so it runs
                            // alongside the polling loop and is stopped by the Cancel call after
                            // that loop.
                            parameter.reloadAsync(100, cancellationTokenSource.Token);

                            var devs = Core.Core.Instance.devices;
                            // This looks up the device under its new number in Core's device
                            // collection; the loop below watches this object.
                            var newDevice = devs[dialog.newNumber.Value];
                            // The loop polls every 100 ms and ends only when that device reports
                            // on or the progress dialog is cancelled.
                            while (!newDevice.isOn && !progressDialog.CancellationToken.IsCancellationRequested)
                            {
                                await Task.Delay(100);
                            }

                            cancellationTokenSource.Cancel();
                        }
                        finally
                        {
                            // The progress dialog is closed on success, on cancellation and on
                            // error.
                            progressDialog.Close();
                        }
                    }
                }
                catch
                {
                    xLog.LogMethod(this);
                    throw;
                }
            }
        }

        public class DemoGlowSettingsCommand : PermissionedCommand<object>
        {
            public static readonly DemoGlowSettingsCommand Instance = new DemoGlowSettingsCommand();

            /// <summary>
            /// Unlike the other commands here, this passes null as the role. It keeps the default
            /// OnCanExecute, which returns true.
            /// </summary>
            protected DemoGlowSettingsCommand() : base(null) { }

            protected override Task OnExecute(object parameter)
            {
                try
                {
                    // A finished task is returned so that callers awaiting OnExecute complete at
                    // once.
                    if (!OnCanExecute(parameter))
                        return Task.FromResult(true);

                    return new DemoGlowSettingsDialogPage().ShowAndWaitAsync();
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
