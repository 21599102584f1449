/*
 * Holds one GATT characteristic's id, UUID, value bytes and native platform object, all set once
 * by the constructor and exposed read-only.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLECharacteristic : IBluetoothLECharacteristic
    {
        private readonly Guid id;
        private readonly string uuid;
        /// <summary>
        /// Readonly fixes only the array reference; Value returns this same array, so callers can
        /// change its bytes.
        /// </summary>
        private readonly byte[] value;
        private readonly object nativeCharacteristic;

        public BluetoothLECharacteristic(Guid id, string uuid, byte[] value, object nativeCharacteristic)
        {
            this.id = id;
            this.uuid = uuid;
            this.value = value;
            this.nativeCharacteristic = nativeCharacteristic;
        }

        public Guid Id => this.id;
        public string Uuid => this.uuid;
        public byte[] Value => this.value;
        public object NativeCharacteristic => this.nativeCharacteristic;
    }
}
