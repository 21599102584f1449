using System;
using System.Collections.Generic;

namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// The IBluetoothLEService interface.
    /// </summary>
    public interface IBluetoothLEService
    {
        Guid Id { get; }

        /// <summary>
        /// Gets the UUID of this service.
        /// </summary>
        string Uuid { get; }

        /// <summary>
        /// Gets the characteristics.
        /// </summary>
        IEnumerable<IBluetoothLECharacteristic> Characteristics { get; }

        /// <summary>
        /// Gets the native service object.
        /// </summary>
        object NativeService { get; }

        /// <summary>
        /// Gets a specific characteristic.
        /// </summary>
        /// <returns>The characteristic.</returns>
        /// <param name="uuid">UUID.</param>
        IBluetoothLECharacteristic GetCharacteristic(string uuid);

    }
}
