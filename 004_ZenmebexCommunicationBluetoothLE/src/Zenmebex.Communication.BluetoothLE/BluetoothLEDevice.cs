/*
 * Holds the identity, signal strength and state of one Bluetooth LE peripheral and passes
 * connection work to the adapter it was created with. SetConnection attaches a
 * BluetoothLEConnection whose connected and disconnected events then set State. SupportsService
 * needs State to be Connected before it queries that connection.
 */
using Zenmebex.Logging;
using System;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLEDevice : IBluetoothLEDevice
    {
        private IBluetoothLEAdapter _Adapter;
        /// <summary>
        /// Null until SetConnection is called; this connection's events are the only events that
        /// change State.
        /// </summary>
        private BluetoothLEConnection _Connection = null;

        private readonly Guid _Id;
        private readonly string _Name;
        private int _Rssi;
        /// <summary>
        /// Stays at the enum's default value until a connection is attached or one of its events
        /// fires.
        /// </summary>
        private DeviceState _State;
        private readonly object _NativeDevice;

        public BluetoothLEDevice(IBluetoothLEAdapter adapter, Guid id, string name, int rssi, object nativeDevice)
        {
            _Adapter = adapter;
            _Id = id;
            _Name = name;
            SetRssi(rssi);
            _NativeDevice = nativeDevice;
        }

        public BluetoothLEConnection Connection { get { return _Connection; } }

        /// <summary>
        /// The old connection's handlers are removed before the new ones are added, so a replaced
        /// connection no longer changes State; passing the same connection again leaves exactly one
        /// subscription, and passing null only detaches, leaving State unchanged.
        /// </summary>
        internal void SetConnection(BluetoothLEConnection connection)
        {
            if (Connection != null)
            {
                Connection.OnConnected -= Connection_OnConnected;
                Connection.OnDisconnected -= Connection_OnDisconnected;
            }


            if (connection != null)
            {
                connection.OnConnected += Connection_OnConnected;
                connection.OnDisconnected += Connection_OnDisconnected;
                // State becomes Connected as soon as a connection is attached, without waiting for
                // its OnConnected event.
                SetState(DeviceState.Connected);
            }

            _Connection = connection;
        }

        public Guid Id { get { return _Id; } }

        public string Name { get { return _Name; } }

        public int Rssi { get { return _Rssi; } }
        private void SetRssi(int rssi)
        {
            _Rssi = rssi;
        }

        public DeviceState State { get { return _State; } }
        private void SetState(DeviceState state)
        {
            _State = state;
        }

        public object NativeDevice { get { return _NativeDevice; } }

        /// <summary>
        /// Connect to device
        /// </summary>
        public async Task Connect()
        {
            // State is not set here; it changes only through SetConnection or the attached
            // connection's events.
            await _Adapter.ConnectAsync(this);
        }

        /// <summary>
        /// Checks, if the device support given service
        /// </summary>
        /// <param name="guid">GUID of service</param>
        public async Task<bool> SupportsService(string guid)
        {
            if (State != DeviceState.Connected)
                throw new InvalidOperationException("Must connect to device first");

            return await Connection.SupportsService(this, guid);
        }
        #region handlers
        /// <summary>
        /// Both handlers ignore sender and args, so State follows whichever event fired last.
        /// </summary>
        private void Connection_OnConnected(object sender, EventArgs args)
        {
            SetState(DeviceState.Connected);
        }

        private void Connection_OnDisconnected(object sender, EventArgs args)
        {
            SetState(DeviceState.Disconnected);
        }
        #endregion
    }
}
