using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;
using IPress.ViewModels;
using IPress.Views;
using PressTool;
using Xamarin.Forms;
using Xunit;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;
using R = IPress.Resources.Resources;

namespace IPress.Tests
{
    /// <summary>
    /// The tool jobs through the app (AppSession): discover, connect and disconnect, tool information, tool settings, sleep;
    /// then the tool library (006) on the tool the app connected: remote control, which no screen calls, and the protocol's error paths.
    /// </summary>
    public class ToolJobsTests
    {
        /// <summary>The simulated tool (the far end) with this serial number; the phone starts them.</summary>
        static SimulatedPressTool Tool(string serial)
        {
            // Reading Phone starts the session and with it the simulated tools; before that, Find
            // has no tool to return.
            _ = AppSession.Phone;
            return SimulatedPressTool.Find(serial);
        }

        /// <summary>
        /// The view model is read on the main thread, where the UI changes it.
        /// </summary>
        static View CurrentView => AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.CurrentView);

        /// <summary>The trimmed line after the line that reads the label (the bars put their value under it, below the pointer's image).</summary>
        static string LineAfter(string screen, string label)
        {
            // Trimmed because the rendered screen indents nested views.
            var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
            // Image lines are skipped so that the pointer's image between the label and its value
            // is not taken as the value. If the label is missing, IndexOf gives -1 and the search
            // starts at the first line.
            return lines.Skip(lines.IndexOf(label) + 1).First(l => !l.StartsWith("(image "));
        }

        /// <summary>The value in the row that the label begins.</summary>
        static string Value(string screen, string label) =>
            screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(label + " | ")).Substring(label.Length + 3);

        /// <summary>Waits for the text, then until the view model finished loading in the background; returns the screen.</summary>
        static string Loaded(string text)
        {
            // The text can appear before the background load ends. Rendering at once could catch
            // values that are still being read.
            AppSession.WaitFor(text);
            Until(() => !AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.IsLoadingInBackground), "The view is still loading.");
            return AppSession.Phone.Render();
        }

        static void Until(Func<bool> condition, string what, int seconds = 10)
        {
            // Polls every 20 ms. On timeout the message carries the rendered screen, so a failure
            // shows what the phone displayed.
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); Thread.Sleep(20))
                if (DateTime.UtcNow > end)
                    throw new Xunit.Sdk.XunitException(what + Environment.NewLine + AppSession.Phone.Render());
        }

        [Fact]
        public void DiscoverTools_WithBluetoothOffTheAppAsksToTurnItOnAndListsTheToolsByName()
        {
            // Starts with no tool connected, so the Connect button is on the home view.
            AppSession.DisconnectTool();
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Disable(); // the user switched Bluetooth off

            AppSession.TapText(R.ButtonConnect);
            AppSession.WaitFor(R.WhatToDoText);
            AppSession.TapText(R.WhatToDoText);
            Assert.StartsWith("request: IPress wants to turn on Bluetooth.", AppSession.WaitFor("request:"));
            AppSession.Do("yes");

            // Each simulated tool is listed as "ZENMEBEX " followed by its serial number.
            foreach (var tool in Phone.Tools)
                AppSession.WaitFor("ZENMEBEX " + tool.Serial);
            Assert.IsType<DiscoverToolsView>(CurrentView);
            // The tests share one app session, so each ends on the home view.
            AppSession.Home();
        }

        [Fact]
        public void ConnectATool_HomeShowsItConnectedWithItsType_DisconnectFromHome()
        {
            var simulated = Tool("ZC100102");

            var screen = AppSession.ConnectTool("ZC100102");

            // The button renders its text in upper case, so the expected text is upper-cased the
            // same way.
            Assert.Contains($"{simulated.MaterialNumber} {R.ButtonDisconnect.ToUpperInvariant()}", screen);
            Assert.True(simulated.IsConnected);
            screen = AppSession.DisconnectTool();
            Assert.Contains(R.ButtonConnect.ToUpperInvariant(), screen);
            Assert.DoesNotContain(simulated.MaterialNumber, screen);
            // The simulated tool may see the link drop after the app's screen has changed, so this
            // is polled.
            Until(() => !simulated.IsConnected, "The tool is still connected.");
        }

        [Fact]
        public void ConnectATool_AToolOutOfReachIsReportedAfterTheTries()
        {
            AppSession.ConnectTool("ZC100103");
            AppSession.DisconnectTool();
            AppSession.TapText(R.ButtonConnect);
            AppSession.WaitFor(R.WhatToDoText);
            AppSession.TapText(R.WhatToDoText);
            AppSession.WaitFor("ZENMEBEX ZC100103");
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Disable(); // gone before the tap: every try fails
            try
            {
                AppSession.TapText("ZENMEBEX ZC100103");

                var screen = AppSession.WaitFor("dialog:");
                Assert.Contains(string.Format(R.FailedToConnect, "ZENMEBEX ZC100103"), screen);
                // A failed connect leaves no connected tool behind.
                Assert.Null(AppSession.ConnectedTool);
            }
            finally
            {
                // Bluetooth is switched back on even if an assert failed, since later tests use
                // the same adapter.
                Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
                AppSession.Home();
            }
        }

        [Fact]
        public void ToolInformation_ShowsTheToolsDataAndRefreshesAfterAnOperation()
        {
            var simulated = Tool("ZC100101");
            AppSession.ConnectTool("ZC100101");

            AppSession.TapText(R.ToolInformation);
            var screen = Loaded($"{R.SerialNumber} | ZC100101");
            Assert.Contains($"{R.Model} | {simulated.MaterialNumber}", screen);
            Assert.Contains($"{R.LabelFirmwareVersion} | 2.4.17", screen);
            Assert.Contains($"{R.TotalOperations} | {simulated.TotalOperations}", screen);
            Assert.Contains($"{R.FaultyOperations} | {simulated.FaultyOperations}", screen);
            // Operations until service are CrimpsMax minus the operations since the last service,
            // e.g. 1000 − 20 = 980.
            Assert.Contains($"{R.OperationsUntilService} | {simulated.CrimpsMax - simulated.OperationsSinceService}", screen);
            // Formatted on the main thread with "d", as the view formats it, so both use the same
            // culture.
            Assert.Contains($"{R.LabelLastServiceDate} | {AppSession.Phone.OnMainThread(() => simulated.MaintenanceDate.ToString("d"))}", screen);
            // The bar shows the pressure as an integer. Convert.ToInt32 rounds halves to even,
            // e.g. 512.5 gives 512.
            Assert.Equal(Convert.ToInt32(simulated.LastPressure).ToString(), LineAfter(screen, R.RecentPressureValue1));
            var viewModel = (ToolInformationViewModel)CurrentView.BindingContext;
            // The ±1 day allows for the time of day and for rounding in the computed date.
            Assert.InRange((viewModel.NextServiceDate - simulated.MaintenanceDate.AddDays(365)).TotalDays, -1, 1); // the tool's service interval: 365 days
            var total = simulated.TotalOperations;

            // The crimp happens on the simulated tool; the open view has to refresh by itself.
            AppSession.Do("crimp ZC100101");

            screen = Loaded($"{R.TotalOperations} | {total + 1}");
            Assert.Contains($"{R.OperationsUntilService} | {simulated.CrimpsMax - simulated.OperationsSinceService}", screen);
            Assert.Equal(Convert.ToInt32(simulated.LastPressure).ToString(), LineAfter(screen, R.RecentPressureValue1));
            AppSession.Home();
        }

        [Fact]
        public void ToolInformation_TheBatteryLevelAndTheChosenCapacityGiveTheRemainingOperations_TheChoiceIsSaved()
        {
            AppSession.ConnectTool("ZC100101");
            AppSession.TapText(R.ToolInformation);
            Loaded($"{R.SerialNumber} | ZC100101");
            var viewModel = (ToolInformationViewModel)CurrentView.BindingContext;
            // The simulated tool reports a battery level of 60–80 %.
            Assert.Equal(BatteryLevel.Level60To80, viewModel.BatteryLevel);

            // TapText returns the screen after the tap, here with the 2 Ah pack chosen.
            var twoAh = int.Parse(Value(AppSession.TapText("18V / 2Ah Li-Ion"), R.LabelRemainingCrimps));
            AppSession.TapText("18V / 4Ah Li-Ion");
            // Leaving and reopening the view makes it read the saved choice again.
            AppSession.Do("back");
            AppSession.TapText(R.ToolInformation);
            var screen = Loaded($"{R.SerialNumber} | ZC100101");

            Assert.Contains("* 18V / 4Ah Li-Ion", screen);
            Assert.Equal(4, AppSession.Phone.OnMainThread(() => Autofac.ResolutionExtensions.Resolve<Services.SettingsService>(App.Container).GetSettings().BatteryCapacity));
            var fourAh = int.Parse(Value(screen, R.LabelRemainingCrimps));
            // Doubling the capacity doubles the remaining operations. The ±2 allows for rounding,
            // e.g. 2 Ah 37 gives 72 to 76 for 4 Ah.
            Assert.InRange(fourAh, 2 * twoAh - 2, 2 * twoAh + 2);
            AppSession.Home();
        }

        [Fact]
        public void ToolSettings_ListsTheProfilesMarksTheCurrentOne_SwitchingChangesTheToolsProfile()
        {
            var simulated = Tool("ZC100103");
            AppSession.ConnectTool("ZC100103");
            var current = simulated.ProfileNames[simulated.CurrentProfile];
            // Two profiles on, wrapping with the modulo, e.g. 5 profiles with current 4 gives 1.
            // This differs from current only when there are at least 3 profiles.
            var other = simulated.ProfileNames[(simulated.CurrentProfile + 2) % simulated.ProfileNames.Count];

            AppSession.TapText(R.ToolConfiguration);
            var screen = Loaded($"{R.CurrentUserProfile} | {current}");
            Assert.Contains($"{R.ConnectedDevice} | {simulated.MaterialNumber}", screen);
            // The profile buttons show the names in upper case.
            Assert.All(simulated.ProfileNames, name => Assert.Contains(name.ToUpperInvariant(), screen));
            Assert.Equal(new[] { current.ToUpperInvariant() }, MarkedProfiles());

            AppSession.TapText(other);

            AppSession.WaitFor($"{R.CurrentUserProfile} | {other}");
            Assert.Equal(other, simulated.ProfileNames[simulated.CurrentProfile]);
            Assert.Equal(new[] { other.ToUpperInvariant() }, MarkedProfiles());
            // Checked on the tool itself through the library as well: exactly one profile is
            // active.
            Assert.Equal(new[] { other }, AppSession.ConnectedTool.GetUserProfilesAsync().GetAwaiter().GetResult().Profiles.Where(p => p.IsActive).Select(p => p.Name));
            AppSession.Home();
        }

        /// <summary>The profile buttons of the tool settings view in the active colour.</summary>
        static string[] MarkedProfiles() => AppSession.Phone.OnMainThread(() =>
        {
            // A profile is marked only by its background colour, so the button colours are
            // compared with the app's resource.
            var active = (Color)Application.Current.Resources["profileActiveColor"];
            // The casts follow the view's layout: a Grid holding StackLayouts of Buttons. Any
            // other layout makes them throw.
            return ((Grid)((ToolSettingsView)LayoutPageViewModel.Instance.CurrentView).Content).Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<Button>()
                .Where(b => b.BackgroundColor.Equals(active)).Select(b => b.Text).ToArray();
        });

        [Fact]
        public void ConnectView_OpenedWhileAToolIsConnected_GoesBackAndConnectsNoTool()
        {
            AppSession.ConnectTool("ZC100101");
            var connected = AppSession.ConnectedTool;

            AppSession.Phone.OnMainThread(() =>
            {
                // The connect view is opened directly, with the already connected device as its
                // target.
                LayoutPageViewModel.Instance.ToolToConnect = BluetoothLEManager.Instance.ConnectedDevices.Last();
                LayoutPageViewModel.Instance.Navigate(new ConnectToolView(), false);
            });
            // The test checks that nothing gets connected, so there is no event to wait for; a
            // fixed wait is used instead.
            Thread.Sleep(3000);

            Assert.IsType<MainView>(CurrentView);
            // The same instance means the existing connection was neither replaced nor dropped.
            Assert.Same(connected, AppSession.ConnectedTool);
        }

        /// <summary>A phone with Bluetooth LE and no GPS; it has granted the location permission.</summary>
        sealed class PhoneWithoutGps : Android.Content.Context, Zenmebex.Communication.BluetoothLE.Droid.IPermissionManager
        {
            sealed class Features : Android.Content.PM.PackageManager
            {
                /// <summary>
                /// Only Bluetooth LE is reported; every other feature, GPS included, is absent.
                /// </summary>
                public override bool HasSystemFeature(string name) => name == FeatureBluetoothLe;
            }

            public override Android.Content.PM.PackageManager PackageManager { get; } = new Features();
            /// <summary>
            /// Permissions are always granted, so the adapter never waits on a dialog.
            /// </summary>
            public bool HasPermission(string permission) => true;
            public Task<bool> RequestPermissionAsync(string permission) => Task.FromResult(true);
        }

        [Fact]
        public async Task AndroidBluetooth_APhoneWithoutGpsFindsAndConnectsATool_ACharacteristicWithNoValueYetIsRead()
        {
            AppSession.DisconnectTool();
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
            var phone = new PhoneWithoutGps();
            // The constructor is not public. The phone is passed as both the context and the
            // permission manager, with null in between.
            var adapter = (Zenmebex.Communication.BluetoothLE.Droid.BluetoothLEAdapter)Activator.CreateInstance(typeof(Zenmebex.Communication.BluetoothLE.Droid.BluetoothLEAdapter),
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { phone, null, phone }, null);
            // Continuations run asynchronously so that the test does not resume on the discovery
            // callback's thread.
            var found = new TaskCompletionSource<BluetoothLEDevice>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Other devices are ignored. TrySetResult lets repeated reports of the same tool do no
            // harm.
            adapter.OnDeviceDiscovered += (s, e) => { if (e.DiscoveredDevice.Name == "ZENMEBEX ZC100103") found.TrySetResult((BluetoothLEDevice)e.DiscoveredDevice); };

            adapter.StartDiscovering(null);
            // WaitAsync throws a TimeoutException if the tool is not found within 10 s.
            var device = await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
            adapter.StopDiscovering();
            await adapter.ConnectAsync(device);
            try
            {
                var service = await device.Connection.GetServiceAsync(Zenmebex.Communication.BluetoothLE.TerminalIO.Constants.TerminalIOGattServiceUuid);
                // Nothing has written this characteristic yet, so the read is expected to give
                // null rather than throw.
                Assert.Null(await device.Connection.ReadValueAsync(service.GetCharacteristic(Zenmebex.Communication.BluetoothLE.TerminalIO.Constants.UARTCreditsRXCharacteristicUuid)));
            }
            finally
            {
                // Disconnected even on failure, so the tool is free for the other tests.
                await adapter.DisconnectAsync(device);
            }
        }

        [Fact]
        public void Sleep_DisconnectsTheTool()
        {
            var simulated = Tool("ZC100102");
            AppSession.ConnectTool("ZC100102");

            AppSession.Do("sleep");

            // Both sides must drop the link: the simulated tool and the app's connected tool.
            Until(() => !simulated.IsConnected && AppSession.ConnectedTool == null, "The tool is still connected after sleep.");
            AppSession.Do("resume");
            // After resume no reconnect happens, so home shows no disconnect button.
            Assert.DoesNotContain(R.ButtonDisconnect.ToUpperInvariant(), AppSession.Home());
        }

        [Fact]
        public void ToolInformation_AToolThatDoesNotAnswerIsReportedAndTheViewLeft()
        {
            var simulated = Tool("ZC100101");
            AppSession.ConnectTool("ZC100101");
            // The silent fault is cleared in finally, so that later tests get a tool that answers.
            simulated.Fault = ToolFault.Silent;
            try
            {
                AppSession.TapText(R.ToolInformation);

                var screen = AppSession.WaitFor("dialog:");
                Assert.Contains(R.FailedToReadDeviceData, screen);
            }
            finally
            {
                simulated.Fault = ToolFault.None;
            }
            // Dismissing the dialog leaves the information view for the main view.
            AppSession.Do("ok");
            Assert.IsType<MainView>(CurrentView);
        }

        /// <summary>The tool the app connected, as the tool library's remote cutter.</summary>
        static ZenmebexRemoteCutter ConnectedCutter(string serial)
        {
            AppSession.ConnectTool(serial);
            return (ZenmebexRemoteCutter)AppSession.ConnectedTool;
        }

        [Fact]
        public async Task RemoteControl_OpensClosesStopsAndLeavesRealtimeMode()
        {
            var simulated = Tool("ZC100103");
            var tool = ConnectedCutter("ZC100103");
            // the events come on the radio's thread: the test goes on elsewhere, or its waits would hold the radio (and the ServiceMode still on its way)
            var entered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var left = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            tool.OnRealTimeModeEntered += (s, e) => entered.TrySetResult(true);
            tool.OnRealTimeModeLeft += (s, e) => left.TrySetResult(true);

            tool.StartRealTimeMode();
            // Task.Delay serves as a 3 s timeout. Same checks that the event won, not the delay.
            Assert.Same(entered.Task, await Task.WhenAny(entered.Task, Task.Delay(3000)));
            Assert.True(simulated.IsInRealtimeMode);
            // Open, close, then stop, in this order; each jaw state is awaited on the simulated
            // tool within 2 s.
            foreach (var (action, jaws) in new[] { (ZenmebexToolCommandControlWord.ActionType.Open, JawState.Opening), (ZenmebexToolCommandControlWord.ActionType.Close, JawState.Closing), (ZenmebexToolCommandControlWord.ActionType.Stop, JawState.Stopped) })
            {
                tool.SetControlWordActionType(action);
                Until(() => simulated.Jaws == jaws, "The jaws are not " + jaws, 2);
            }
            tool.ExitRealTimeMode();

            // Leaving realtime mode is given longer than entering it, 5 s.
            Assert.Same(left.Task, await Task.WhenAny(left.Task, Task.Delay(5000)));
            Until(() => !simulated.IsInRealtimeMode, "The tool is still in realtime mode.", 2);
            // The library's own flag is cleared as well as the tool's.
            Assert.False(tool.IsInRealTimeMode);
        }

        [Theory]
        [InlineData(ToolFault.BadCrc)]
        [InlineData(ToolFault.ShortFrame)]
        [InlineData(ToolFault.Silent)]
        public async Task Protocol_AFaultyOrMissingAnswerFailsTheCommandUntilTheToolAnswersProperly(ToolFault fault)
        {
            var simulated = Tool("ZC100103");
            var tool = ConnectedCutter("ZC100103");

            simulated.Fault = fault;
            try
            {
                // Each kind of fault makes the command throw a CommunicationException.
                await Assert.ThrowsAsync<CommunicationException>(() => tool.SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 2, 300, 10));
            }
            finally
            {
                // Cleared in finally, so the retry below and later tests talk to a healthy tool.
                simulated.Fault = ToolFault.None;
            }
            // The same command now succeeds: a failed exchange leaves nothing in the way of the
            // next one.
            var response = await tool.SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 2, 300, 10);

            // The four pressure bytes are compared exactly with the simulated float.
            Assert.Equal(simulated.LastPressure, BitConverter.ToSingle(response.Data.Pressure, 0));
        }
    }
}
