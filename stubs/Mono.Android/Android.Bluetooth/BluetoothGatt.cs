// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothGatt (Mono.Android): one GATT client link to a simulated peripheral.
// Each operation is answered on the callback object from a background thread a few ms later, in order, as Android's binder thread does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
    public sealed class BluetoothGatt : Java.Lang.Object
    {
        private readonly BluetoothDevice _device;
        private readonly BluetoothGattCallback _callback;
        private readonly List<BluetoothGattService> _table;
        private readonly HashSet<BluetoothGattCharacteristic> _notifying = new HashSet<BluetoothGattCharacteristic>();
        private readonly HashSet<BluetoothGattCharacteristic> _cccdEnabled = new HashSet<BluetoothGattCharacteristic>();
        private readonly Link _link;
        private readonly object _sync = new object();
        private Task _tail = Task.CompletedTask;
        private volatile bool _connected;
        private volatile bool _closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            _device = device;
            _callback = callback;
            _link = new Link(this);
            _table = device.Peripheral.GattTable.Select(s => new BluetoothGattService(Java.Util.UUID.FromString(s.Key),
                s.Value.Select(c => new BluetoothGattCharacteristic(Java.Util.UUID.FromString(c.Key), c.Value)).ToList())).ToList();
            Post(() =>
            {
                if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
                {
                    Callback(c => c.OnConnectionStateChange(this, GattStatus.Failure, ProfileState.Disconnected));
                    return;
                }
                _connected = true;
                _device.Peripheral.OnConnected(_link);
                Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected));
            });
        }

        public IList<BluetoothGattService> Services { get; private set; } = new List<BluetoothGattService>();

        public void Disconnect()
        {
            Post(() =>
            {
                if (Drop())
                    Callback(c => c.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
            });
        }

        public void Close()
        {
            _closed = true;
            Post(() => Drop());
        }

        public bool DiscoverServices()
        {
            if (!_connected)
                return false;
            Post(() =>
            {
                Services = _table;
                Callback(c => c.OnServicesDiscovered(this, GattStatus.Success));
            });
            return true;
        }

        /// <summary>
        /// Requests are queued behind each other here, so a second request before the first
        /// callback still returns true; Android returns false while a GATT operation is pending.
        /// </summary>
        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if (!_connected)
                return false;
            // The peripheral is not asked: the callback carries whatever value the characteristic
            // last held, whereas Android reads the value from the remote device.
            Post(() => Callback(c => c.OnCharacteristicRead(this, characteristic, GattStatus.Success)));
            return true;
        }

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if (!_connected)
                return false;
            var value = (byte[])(characteristic.GetValue() ?? new byte[0]).Clone();
            Post(() =>
            {
                if (!_connected)
                    return;
                _device.Peripheral.OnCharacteristicWritten(_link, characteristic.Uuid.ToString(), value);
                characteristic.SetValue(value);
                Callback(c => c.OnCharacteristicWrite(this, characteristic, GattStatus.Success));
            });
            return true;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            lock (_sync)
            {
                if (enable)
                    _notifying.Add(characteristic);
                else
                    _notifying.Remove(characteristic);
            }
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (!_connected)
                return false;
            var value = (byte[])(descriptor.GetValue() ?? new byte[0]).Clone();
            // The peripheral never learns of descriptor writes, and only the local subscription
            // state changes; Android sends the write to the remote device.
            Post(() =>
            {
                lock (_sync)
                {
                    if (value.Any(b => b != 0))
                        _cccdEnabled.Add(descriptor.Characteristic);
                    else
                        _cccdEnabled.Remove(descriptor.Characteristic);
                }
                descriptor.SetValue(value);
                Callback(c => c.OnDescriptorWrite(this, descriptor, GattStatus.Success));
            });
            return true;
        }

        /// <summary>Ends the link once; true if it was up.</summary>
        private bool Drop()
        {
            lock (_sync)
            {
                if (!_connected)
                    return false;
                _connected = false;
            }
            _device.Peripheral.OnDisconnected(_link);
            return true;
        }

        private void Callback(Action<BluetoothGattCallback> call)
        {
            if (!_closed)
                call(_callback);
        }

        private void Post(Action action)
        {
            lock (_sync)
            {
                _tail = _tail.ContinueWith(async t =>
                {
                    await Task.Delay(BluetoothRadio.LatencyMs);
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine(e);
                    }
                }).Unwrap();
            }
        }

        private sealed class Link : ISimulatedLink
        {
            private readonly BluetoothGatt _gatt;

            public Link(BluetoothGatt gatt)
            {
                _gatt = gatt;
            }

            public bool Notify(string characteristicUuid, byte[] value)
            {
                var gatt = _gatt;
                var characteristic = gatt._table.SelectMany(s => s.Characteristics).FirstOrDefault(c => BluetoothRadio.SameUuid(c.Uuid.ToString(), characteristicUuid));
                lock (gatt._sync)
                {
                    if (characteristic == null || !gatt._connected || !gatt._notifying.Contains(characteristic) || !gatt._cccdEnabled.Contains(characteristic))
                        return false;
                }
                var copy = (byte[])value.Clone();
                gatt.Post(() =>
                {
                    if (!gatt._connected)
                        return;
                    characteristic.SetValue(copy);
                    gatt.Callback(c => c.OnCharacteristicChanged(gatt, characteristic));
                });
                return true;
            }
        }
    }
}
