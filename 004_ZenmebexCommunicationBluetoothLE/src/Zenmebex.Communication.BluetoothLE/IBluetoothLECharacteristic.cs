using System;

namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// The IBluetoothLECharacteristic interface.
    /// </summary>
    public interface IBluetoothLECharacteristic
    {
        Guid Id { get; }

        /// <summary>
        ///     Gets the UUID of this characteristic.
        /// </summary>
        string Uuid { get; }

        /// <summary>
        ///     Gets the value of this characteristic.
        /// </summary>
        byte[] Value { get; }

        /// <summary>
        ///     Gets the native characteristic object.
        /// </summary>
        object NativeCharacteristic { get; }
    }
}
