/*
 * Names four device connection states, with Connecting fixed at zero and the others numbered after
 * it.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public enum DeviceState
    {
        Connecting = 0,
        Connected,
        Disconnecting,
        Disconnected
    }
}
