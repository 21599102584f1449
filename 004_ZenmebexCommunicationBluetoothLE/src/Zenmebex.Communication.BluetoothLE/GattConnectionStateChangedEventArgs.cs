/*
 * Carries the outcome of a GATT connection state change: whether it succeeded and the resulting
 * DeviceState. The constructor sets both values, and public setters let them change afterwards.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public class GattConnectionStateChangedEventArgs
    {
        private bool _success;
        private DeviceState _newState;

        public GattConnectionStateChangedEventArgs(bool success, DeviceState newState)
        {
            this.Success = success;
            this.NewState = newState;
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public DeviceState NewState
        {
            get { return _newState; }
            set { _newState = value; }
        }
    }
}
