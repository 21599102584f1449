using System;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// Platform-neutral view of an LE device. NativeDevice is typed as object, so callers cast it
    /// to the platform type.
    /// </summary>
    public interface IBluetoothLEDevice
    {
        Guid Id { get; }

        /// <summary>
        /// Get the device name, as advertised in its adverisement data.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the RSSI.
        /// </summary>
        int Rssi { get;}

        /// <summary>
        /// Gets the device state.
        /// </summary>
        DeviceState State { get; }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        BluetoothLEConnection Connection { get; }

        /// <summary>
        /// Gets the native bluetooth device.
        /// </summary>
        object NativeDevice { get; }

        Task Connect();

        /// <summary>
        /// The service id is passed as a string.
        /// </summary>
        Task<bool> SupportsService(string guid);

    }
}
