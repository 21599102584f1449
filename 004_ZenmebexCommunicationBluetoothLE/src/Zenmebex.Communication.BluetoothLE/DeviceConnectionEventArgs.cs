/*
 * Carries a device and the connection state it moved to, for the adapter's connect and disconnect
 * events; the manager's handlers read only Device.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public class DeviceConnectionEventArgs
    {
        public DeviceConnectionEventArgs(IBluetoothLEDevice device, ConnectionState newConnectionState)
        {
            Device = device;
            NewConnectionState = newConnectionState;
        }

        private IBluetoothLEDevice _Device;

        public IBluetoothLEDevice Device { get { return _Device; } set { _Device = value; } }

        public enum ConnectionState
        {
            Connected,
            Disconnected
        }

        private ConnectionState _NewConnectionState;

        /// <summary>
        /// Settable after construction, like Device.
        /// </summary>
        public ConnectionState NewConnectionState { get { return _NewConnectionState; } set { _NewConnectionState = value; } }
    }
}
