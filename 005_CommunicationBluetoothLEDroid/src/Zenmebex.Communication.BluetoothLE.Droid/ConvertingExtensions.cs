using System;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    /// <summary>
    /// Extension methods for converting between native and cross platform api.
    /// </summary>
    public static class ConvertingExtensions
    {
        /// <summary>
        /// Converts the native <see cref="BluetoothDevice"/> to the cross platform <see cref="IBluetoothLEDevice"/>.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="rssi">The RSSI.</param>
        /// <returns>IBluetoothLEDevice.</returns>
        public static IBluetoothLEDevice ToLEDevice(this BluetoothDevice device, IBluetoothLEAdapter adapter, int rssi)
        {            
            // A MAC such as "00:11:22:33:44:55" becomes "001122334455", which is exactly the 12
            // hex digits the last Guid group needs.
            string hexAdr = device.Address.Replace(":", string.Empty);
            // The fixed prefix makes the same address always map to the same Guid, e.g.
            // "a3e27a5d-2900-4001-8a7d-001122334455". An address that is not 12 hex digits makes
            // the Guid constructor throw FormatException.
            string v4UUIDString = $"a3e27a5d-2900-4001-8a7d-{hexAdr}";
            var v4UUID = new Guid(v4UUIDString);

            return new BluetoothLEDevice(adapter, v4UUID, device.Name, rssi, device);
        }

        /// <summary>
        /// Converts the native <see cref="ScanResult"/> to the cross platform <see cref="IBluetoothLEDevice"/>.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="adapter">The adapter.</param>
        /// <returns>IBluetoothLEDevice.</returns>
        public static IBluetoothLEDevice ToLEDevice(this ScanResult result, IBluetoothLEAdapter adapter)
        {            
            string hexAdr = result.Device.Address.Replace(":", string.Empty);
            string v4UUIDString = $"a3e27a5d-2900-4001-8a7d-{hexAdr}";
            var v4UUID = new Guid(v4UUIDString);

            // The name comes from the advertised scan record rather than the device, so it can
            // differ from the name in the overload above.
            return new BluetoothLEDevice(adapter, v4UUID, result.ScanRecord.DeviceName, result.Rssi, result.Device);
        }

        /// <summary>
        /// Converts the native <see cref="BluetoothGattService"/> to the cross platform <see cref="IBluetoothLEService"/>.
        /// </summary>
        /// <param name="service">The service.</param>
        public static IBluetoothLEService ToLEService(this BluetoothGattService service)
        {
            IBluetoothLECharacteristic[] characteristics = service.Characteristics.Select(e => e.ToLECharacteristic()).ToArray();
            // A new random Guid is made on every call, so converting the same service twice gives
            // different ids. Only the native Uuid string stays stable.
            return new BluetoothLEService(Guid.NewGuid(), service.Uuid.ToString(), characteristics, service);
        }

        /// <summary>
        /// Converts the native <see cref="BluetoothGattCharacteristic"/> to the cross platform <see cref="IBluetoothLECharacteristic"/>.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        public static IBluetoothLECharacteristic ToLECharacteristic(this BluetoothGattCharacteristic characteristic)
        {            
            // The value is read once here and is not updated when the native value changes later.
            return new BluetoothLECharacteristic(Guid.NewGuid(), characteristic.Uuid.ToString(), characteristic.GetValue(), characteristic);
        }

        /// <summary>
        /// Converts the native <see cref="BluetoothGattDescriptor"/> to the cross platform <see cref="IBluetoothLEDescriptor"/>.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        public static IBluetoothLEDescriptor ToLEDescriptor(this BluetoothGattDescriptor descriptor)
        {            
            return new BluetoothLEDescriptor(Guid.NewGuid(), descriptor.Uuid.ToString(), descriptor.GetValue(), descriptor);
        }

        /// <summary>
        /// Gets the native <see cref="BluetoothGattCharacteristic"/> from a <see cref="IBluetoothLECharacteristic"/>.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        public static BluetoothGattCharacteristic GetNativeCharacteristic(this IBluetoothLECharacteristic characteristic)
        {
            // Throws InvalidCastException if the wrapper holds something other than a
            // BluetoothGattCharacteristic.
            var natCharacteristic = (BluetoothGattCharacteristic)characteristic.NativeCharacteristic;
            // The cross-platform value is pushed into the shared native object before it is
            // returned, so a later write sends the current value.
            natCharacteristic.SetValue(characteristic.Value);

            return natCharacteristic;
        }
    }
}
