// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothGattDescriptor (Mono.Android): here only the CCCD 0x2902.
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattDescriptor : Java.Lang.Object
    {
        internal static readonly Java.Util.UUID ClientCharacteristicConfiguration = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Empty at first in this stub; on Android the value is null until it is set or read.
        /// </summary>
        private byte[] _value = new byte[0];

        internal BluetoothGattDescriptor(Java.Util.UUID uuid, BluetoothGattCharacteristic characteristic)
        {
            Uuid = uuid;
            Characteristic = characteristic;
        }

        public static IList<byte> EnableNotificationValue => new byte[] { 0x01, 0x00 };

        public static IList<byte> EnableIndicationValue => new byte[] { 0x02, 0x00 };

        public static IList<byte> DisableNotificationValue => new byte[] { 0x00, 0x00 };

        public Java.Util.UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; }

        public byte[] GetValue()
        {
            return _value;
        }

        public bool SetValue(byte[] value)
        {
            _value = value == null ? null : (byte[])value.Clone();
            return true;
        }
    }
}
