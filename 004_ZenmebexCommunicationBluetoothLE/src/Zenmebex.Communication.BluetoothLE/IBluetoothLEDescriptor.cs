using System;

namespace Zenmebex.Communication.BluetoothLE
{
    public interface IBluetoothLEDescriptor
    {
        Guid Id { get; }

        /// <summary>
        ///     Gets the UUID of this descriptor.
        /// </summary>
        string Uuid { get; }

        /// <summary>
        ///     Gets the value of this descriptor.
        /// </summary>
        byte[] Value { get; }

        /// <summary>
        ///     Gets the native descriptor object.
        /// </summary>
        object NativeDescriptor { get; }
    }
}
