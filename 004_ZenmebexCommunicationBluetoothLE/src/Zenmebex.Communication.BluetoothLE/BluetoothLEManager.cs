/*
 * Wraps one Bluetooth LE adapter in a process-wide manager; Instance stays null until Init creates
 * it. The constructor subscribes to the adapter's discovered, connected and disconnected events.
 * Their handlers fill two observable collections: devices whose name starts with ZENMEBEX, kept
 * once per Id, and devices the adapter reports as connected. The async methods pass discovery,
 * connect and disconnect requests to the adapter, and IsDiscovering tracks discovery start and
 * stop.
 */
using Zenmebex.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLEManager
    {
        #region instanciation
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static BluetoothLEManager _Instance;

        private readonly IBluetoothLEAdapter _Adapter;
        /// <summary>
        /// Holds at most one entry per Device.Id, because the discovery handler adds an entry only
        /// when no existing entry has that Id.
        /// </summary>
        private readonly ObservableCollection<DiscoveredBluetoothLEDevice> _DiscoveredDevices;
        /// <summary>
        /// Changed only by the adapter's connect and disconnect events, in the order they are
        /// raised.
        /// </summary>
        private readonly ObservableCollection<IBluetoothLEDevice> _ConnectedDevices;
        private bool _IsDiscovering;
        /// <summary>
        /// Private, so Init is the only way to create a manager; no shown code removes these
        /// adapter subscriptions.
        /// </summary>
        private BluetoothLEManager(IBluetoothLEAdapter adapter)
        {
            _Adapter = adapter;
            _DiscoveredDevices = new ObservableCollection<DiscoveredBluetoothLEDevice>();
            _ConnectedDevices = new ObservableCollection<IBluetoothLEDevice>();
            _IsDiscovering = false;

            // take over events
            this.Adapter.OnDeviceDiscovered += this.OnDeviceDiscovered;
            this.Adapter.OnDeviceConnected += this.OnDeviceConnected;
            this.Adapter.OnDeviceDisconnected += this.OnDeviceDisconnected;
        }

        /// <summary>
        /// Singleton accessor
        /// </summary>
        public static BluetoothLEManager Instance { get { return _Instance; } }

        private static void SetInstance(BluetoothLEManager value) { _Instance = value; }

        #endregion

        /// <summary>
        /// BLE-Adapter of the device
        /// </summary>
        public IBluetoothLEAdapter Adapter { get { return _Adapter; } }

        /// <summary>
        /// Device that were discovered
        /// </summary>
        public ObservableCollection<DiscoveredBluetoothLEDevice> DiscoveredDevices { get { return _DiscoveredDevices; } }

        public ObservableCollection<IBluetoothLEDevice> ConnectedDevices { get { return _ConnectedDevices; } }


        /// <summary>
        /// Is Bluetooth in discovery mode (using CPU - as low as possible)
        /// </summary>
        public bool IsDiscovering { get { return _IsDiscovering; } }


        /// <summary>
        /// Initialize the Singleton instance
        /// </summary>
        /// <param name="adapter">Bluetooth LE Adapter</param>
        public static void Init(IBluetoothLEAdapter adapter)
        {
            // A second call throws rather than replacing the instance, so the first manager's
            // adapter subscriptions stay the only ones.
            if (Instance != null)
                throw new InvalidOperationException("BluetoothLEManager already initialized");

            SetInstance(new BluetoothLEManager(adapter));
        }

        #region handlers
        private void OnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs args)
        {
            // Devices that advertise no name are skipped, which also keeps StartsWith from running
            // on a null name.
            if (string.IsNullOrWhiteSpace(args.DiscoveredDevice.Name))
                return;

            if (args.DiscoveredDevice.Name.StartsWith("ZENMEBEX"))
            {
                // For example, the first advertisement from Id A adds an entry; later ones from A
                // call UpdateLastDiscovered on that entry and Count stays the same. Single finds
                // exactly one entry because of this check.
                if (!DiscoveredDevices.Any(d => d.Device.Id == args.DiscoveredDevice.Id))
                {
                    // new device
                    DiscoveredDevices.Add(new DiscoveredBluetoothLEDevice(args.DiscoveredDevice));
                }
                else
                {
                    // update last discovery
                    DiscoveredDevices.Single(d => d.Device.Id == args.DiscoveredDevice.Id).UpdateLastDiscovered();
                }
            }
        }

        private void OnDeviceConnected(object sender, DeviceConnectionEventArgs args)
        {
            // No duplicate check is made, so each connected event adds one entry.
            ConnectedDevices.Add(args.Device);
        }

        private void OnDeviceDisconnected(object sender, DeviceConnectionEventArgs args)
        {
            // If the device is not in the list, Remove returns false and nothing changes.
            ConnectedDevices.Remove(args.Device);
        }
        #endregion

        #region async tasks
        public async Task StartDiscoveringAsync()
        {
            // This overload passes an empty list, so the adapter receives no service UUIDs.
            await this.StartDiscoveringAsync(new List<string>());
        }

        public async Task StartDiscoveringAsync(IEnumerable<string> serviceUuids)
        {
            if (serviceUuids == null)
                throw new ArgumentNullException("serviceUuids");

            // The synchronous StartDiscovering runs on the thread pool. The flag is set only after
            // it returns, so an exception leaves IsDiscovering unchanged.
            await Task.Run(() => Adapter.StartDiscovering(serviceUuids));
            _IsDiscovering = true;
        }

        public async Task StopDiscoveringAsync()
        {
            await Task.Run(() => Adapter.StopDiscovering());
            // As with starting, the flag changes only if StopDiscovering completes without
            // throwing.
            _IsDiscovering = false;
        }

        /// <summary>
        /// Connect to a Bluetooth LE device
        /// </summary>
        /// <param name="device">Bluetooth Device</param>
        public async Task ConnectAsync(BluetoothLEDevice device)
        {
            await Adapter.ConnectAsync(device);
        }

        public async Task DisconnectAsync(BluetoothLEDevice device)
        {
            await Adapter.DisconnectAsync(device);
        }
        /// <summary>
        /// Disconnect a Bluetooth LE connection
        /// </summary>
        /// <param name="connection">Bluetooth connection</param>
        public async Task DisconnectAsync(BluetoothLEConnection connection)
        {
            // This overload calls the connection directly and does not go through the adapter.
            await connection.DisconnectAsync();
        }

        #endregion
    }
}
