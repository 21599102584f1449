using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using PressTool;
using Xunit;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Communication.BluetoothLE.TerminalIO.Commands;

namespace IPress.Tests
{
    /// <summary>
    /// Tools over Bluetooth without the app: 005's adapter on the Android stand-in scans for and connects a simulated press tool
    /// (stubs/PressTool, the far end), and 004 and 006 read and drive it as the app does (ToolCommunicationService's way of connecting).
    /// </summary>
    public class ToolBluetoothTests
    {
        static readonly Phone phone = new Phone();
        static readonly Random random = new Random();

        /// <summary>The activity as 005 sees it: context, activity listener and permission manager.</summary>
        sealed class Phone : Activity, IActivityListener, IPermissionManager
        {
            public event EventHandler<ActivityResult> OnActivityResultReceived;
            public bool HasPermission(string permission) => true;
            public Task<bool> RequestPermissionAsync(string permission) => Task.FromResult(true);
            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResultReceived?.Invoke(this, new ActivityResult(requestCode, resultCode, data));
        }

        static async Task<T> WaitFor<T>(Func<T> probe, int milliseconds = 5000) where T : class
        {
            for (var end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; await Task.Delay(20))
            {
                try
                {
                    var found = probe();
                    if (found != null)
                        return found;
                }
                catch (InvalidOperationException)
                {
                    // the scan added a device while we looked
                }
            }
            throw new TimeoutException();
        }

        static async Task<(SimulatedPressTool, ZenmebexRemoteCutter)> ConnectNewToolAsync()
        {
            _ = AppSession.Phone; // the app's adapter first (BluetoothLEManager is a singleton); the phone starts with Bluetooth off
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable();
            lock (phone)
            {
                if (BluetoothLEManager.Instance == null)
                    BluetoothLEAdapter.Init(phone, phone, phone);
            }
            var simulated = new SimulatedPressTool("SN" + random.Next(100000, 999999), "PT-" + random.Next(1000, 9999), random.Next(100, 5000));
            var manager = BluetoothLEManager.Instance;
            await manager.StartDiscoveringAsync();
            var found = await WaitFor(() => manager.DiscoveredDevices.FirstOrDefault(d => d.Device.Name == "ZENMEBEX " + simulated.SerialNumber));
            await manager.ConnectAsync((BluetoothLEDevice)found.Device);
            var connection = new TerminalIOConnection(found.Device.Connection);
            await connection.Init();
            return (simulated, new ZenmebexRemoteCutter(found.Device, connection));
        }

        [Fact]
        public async Task ToolInfoIsReadFromTheFoundAndConnectedTool()
        {
            var (simulated, tool) = await ConnectNewToolAsync();

            var info = await tool.GetToolInfoAsync();

            Assert.Equal(simulated.SerialNumber, info.SerialNumber);
            Assert.Equal(simulated.MaterialNumber, info.Type);
            Assert.Equal("2.4.17", info.FirmwareVersion);
            Assert.Equal(simulated.TotalOperations, info.TotalOperations);
            Assert.Equal(simulated.CrimpsMax - simulated.OperationsSinceService, info.OperationsToService);
            Assert.Equal(simulated.FaultyOperations, info.TotalFaultyOperations);
            Assert.Equal(simulated.BatteryMillivolts, info.BatteryVoltage);
            Assert.Equal(BatteryLevel.Level60To80, info.BatteryLevel);
            Assert.Equal(simulated.PcbTemperature, info.TemperaturePcb);
            Assert.Equal(simulated.MaintenanceDate, info.LastServiceDate);
            Assert.Equal(simulated.LastPressure, info.LastCrimpPressure);
            Assert.True(info.HasPressureSensor);

            await tool.DisconnectAsync();
            await WaitFor(() => simulated.IsConnected ? null : "down");
        }

        [Fact]
        public async Task ProfilesAreListedAndSwitchingChangesTheToolsProfile()
        {
            var (simulated, tool) = await ConnectNewToolAsync();

            var profiles = await tool.GetUserProfilesAsync();
            Assert.Equal(simulated.ProfileNames, profiles.Profiles.Select(p => p.Name));
            Assert.Equal(simulated.ProfileNames[simulated.CurrentProfile], profiles.Current.Name);
            Assert.True(profiles.SupportsRemoteCutter);

            await tool.SetProfile(profiles.Profiles.ElementAt(2));

            Assert.Equal(2, simulated.CurrentProfile);
            Assert.Equal(simulated.ProfileNames[2], profiles.Current.Name);
            await tool.DisconnectAsync();
        }

        [Fact]
        public async Task AnOperationIsAnnouncedAndReadFromTheHistory()
        {
            var (simulated, tool) = await ConnectNewToolAsync();
            var before = (await tool.GetToolInfoAsync()).TotalOperations;
            var announced = new TaskCompletionSource<bool>();
            tool.OnNewOperationCompleted += (s, e) => announced.TrySetResult(true);

            simulated.PerformOperation(712.5f);

            Assert.Same(announced.Task, await Task.WhenAny(announced.Task, Task.Delay(3000)));
            var operation = await tool.GetHistoryDataAsync(0);
            Assert.Equal(712.5, operation.Pressure);
            Assert.Equal(before + 1, operation.TotalCounter);
            Assert.Equal(before + 1, (await tool.GetToolInfoAsync()).TotalOperations);
            // an erased record (beyond the stored history) counts back from the total
            Assert.Equal(before + 1 - 50, (await tool.GetHistoryDataAsync(50)).TotalCounter);
            await tool.DisconnectAsync();
        }

        [Fact]
        public async Task RemoteControlOpensClosesStopsAndLeaves()
        {
            var (simulated, tool) = await ConnectNewToolAsync();
            var entered = new TaskCompletionSource<bool>();
            var left = new TaskCompletionSource<bool>();
            tool.OnRealTimeModeEntered += (s, e) => entered.TrySetResult(true);
            tool.OnRealTimeModeLeft += (s, e) => left.TrySetResult(true);

            tool.StartRealTimeMode();
            Assert.Same(entered.Task, await Task.WhenAny(entered.Task, Task.Delay(3000)));
            Assert.True(simulated.IsInRealtimeMode);
            foreach (var (action, jaws) in new[] { (ZenmebexToolCommandControlWord.ActionType.Open, JawState.Opening), (ZenmebexToolCommandControlWord.ActionType.Close, JawState.Closing), (ZenmebexToolCommandControlWord.ActionType.Stop, JawState.Stopped) })
            {
                tool.SetControlWordActionType(action);
                await WaitFor(() => simulated.Jaws == jaws ? "done" : null, 2000);
            }
            tool.ExitRealTimeMode();

            Assert.Same(left.Task, await Task.WhenAny(left.Task, Task.Delay(5000)));
            Assert.False(simulated.IsInRealtimeMode);
            await tool.DisconnectAsync();
        }

        [Theory]
        [InlineData(ToolFault.BadCrc)]
        [InlineData(ToolFault.ShortFrame)]
        [InlineData(ToolFault.Silent)]
        public async Task AFaultyAnswerFailsTheCommandUntilTheToolAnswersProperly(ToolFault fault)
        {
            var (simulated, tool) = await ConnectNewToolAsync();

            simulated.Fault = fault;
            await Assert.ThrowsAsync<CommunicationException>(() => tool.SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 2, 300, 10));
            simulated.Fault = ToolFault.None;
            var response = await tool.SendCommandAsync(ZenmebexToolCommandReadData.GetHistoryDataCommand(0), 2, 300, 10);

            Assert.Equal(simulated.LastPressure, BitConverter.ToSingle(response.Data.Pressure, 0));
            await tool.DisconnectAsync();
        }
    }
}
