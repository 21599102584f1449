/*
 * Wraps an Android BluetoothGatt connection behind IGatt. Connect registers handlers on a
 * GattEventForwarder, opens the link with that forwarder and sets a flag that the other public
 * operations check before calling the native GATT methods. Results arrive asynchronously through
 * the forwarder and are raised again as this object's events. The service-discovery result is also
 * cached for GetDiscoveredServices. Connect must come before any other operation, and Disconnect
 * must run before Connect can be called again.
 */
using Android.Bluetooth;
using Android.Content;
using Zenmebex.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.Droid
{
    public class Gatt : IGatt
    {
        private BluetoothGatt _bluetoothGatt;
        private GattEventForwarder _callback;
        private bool _deviceConnectionEstablished;
        /// <summary>
        /// Starts as an empty array, so GetDiscoveredServices returns an empty sequence rather than
        /// null before any discovery.
        /// </summary>
        private IEnumerable<IBluetoothLEService> _discoveredServices = new IBluetoothLEService[0];

        public Gatt()
        {
            _deviceConnectionEstablished = false;
        }

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;
        public event EventHandler<ServicesDiscoveredEventArgs> OnServicesDiscovered;
        /// <summary>
        /// Called for characteristics that wasnt't read with "Read Characteristic Value" and that wasn't written with "Write Characteristic Value" with the response set to "false".
        /// </summary>
        public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueUpdate;
        public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueRead;
        public event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueWrite;
        public event EventHandler<DescriptorUpdatedEventArgs> OnDescriptorValueUpdate;

        internal void Connect(Context context, BluetoothDevice device)
        {
            // Passing false inverts the check, so a second Connect without an intervening
            // Disconnect throws.
            CheckForConnection(false);

            // A new forwarder is made for each connection. Its handlers are attached before
            // ConnectGatt, so callbacks raised by that call already find them.
            _callback = new GattEventForwarder(this);
            _callback.AddConnectionStateChangedHandler(new EventHandler<GattConnectionStateChangedEventArgs>(HandleCallback));
            _callback.AddServicesDiscoveredHandler(new EventHandler<ServicesDiscoveredEventArgs>(HandleCallback));
            _callback.AddCharacteristicChangedHandler(new EventHandler<CharacteristicUpdatedEventArgs>(HandleCallback));
            // Reads and writes use separate handlers, so they surface as OnCharacteristicValueRead
            // and OnCharacteristicValueWrite rather than OnCharacteristicValueUpdate.
            _callback.AddCharacteristicReadHandler(new EventHandler<CharacteristicUpdatedEventArgs>(HandleReadCallback));
            _callback.AddCharacteristicWrittenHandler(new EventHandler<CharacteristicUpdatedEventArgs>(HandleWriteCallback));
            // Descriptor write results are surfaced through OnDescriptorValueUpdate.
            _callback.AddDescriptorWrittenHandler(new EventHandler<DescriptorUpdatedEventArgs>(HandleCallback));

            // The false argument is Android's autoConnect flag, requesting a direct connection
            // attempt.
            _bluetoothGatt = device.ConnectGatt(context, false, _callback);
            // The flag is set as soon as ConnectGatt returns, before OnConnected fires. Other
            // operations are therefore accepted while the link is still being set up.
            _deviceConnectionEstablished = true;
        }


        public void Disconnect()
        {
            CheckForConnection();

            _bluetoothGatt.Disconnect();
            // Close releases the native client after disconnecting. Clearing the flag afterwards
            // is what lets Connect be called again.
            _bluetoothGatt.Close();
            _deviceConnectionEstablished = false;
        }

        public void DiscoverServices()
        {
            CheckForConnection();

            // The discovered services arrive later through the ServicesDiscoveredEventArgs
            // handler.
            _bluetoothGatt.DiscoverServices();
        }

        public IEnumerable<IBluetoothLEService> GetDiscoveredServices()
        {
            return _discoveredServices;
        }

        public void ReadCharacteristicValue(IBluetoothLECharacteristic characteristic)
        {
            CheckForConnection();

            Logger.WriteToLog("Read Characteristic with UUID " + characteristic.Uuid.ToString());
            // The value read arrives later through OnCharacteristicValueRead.
            _bluetoothGatt.ReadCharacteristic(characteristic.GetNativeCharacteristic());
        }

        public void SubscribeCharacteristic(SubscriptionType subscriptionType, IBluetoothLECharacteristic characteristic)
        {
            CheckForConnection();

            var nativeCharacteristic = characteristic.GetNativeCharacteristic();

            // This only enables local delivery of updates. The remote device is told to send them
            // by writing its Client Characteristic Configuration descriptor below.
            _bluetoothGatt.SetCharacteristicNotification(nativeCharacteristic, true);

            var descriptor = nativeCharacteristic.GetDescriptor(Java.Util.UUID.FromString(Constants.ClientCharacteristicConfigurationDescriptorUuid));

            switch (subscriptionType)
            {
                case SubscriptionType.Notification:
                    descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray());
                    break;
                case SubscriptionType.Indication:
                    descriptor.SetValue(BluetoothGattDescriptor.EnableIndicationValue.ToArray());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("subscriptionType");
            }

            // The outcome of this write is reported through OnDescriptorValueUpdate.
            _bluetoothGatt.WriteDescriptor(descriptor);
        }

        public void UnsubscribeCharacteristic(IBluetoothLECharacteristic characteristic)
        {
            CheckForConnection();

            var nativeCharacteristic = characteristic.GetNativeCharacteristic();

            _bluetoothGatt.SetCharacteristicNotification(nativeCharacteristic, false);

            var descriptor = nativeCharacteristic.GetDescriptor(Java.Util.UUID.FromString(Constants.ClientCharacteristicConfigurationDescriptorUuid));
            // The same disable value is written whether the earlier subscription used
            // notifications or indications.
            descriptor.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray());

            _bluetoothGatt.WriteDescriptor(descriptor);
        }

        public void WriteCharacteristicValue(IBluetoothLECharacteristic characteristic, byte[] value, bool withResponse)
        {
            CheckForConnection();

            Logger.WriteToLog($"Write to characteristic with UUID {characteristic.Uuid.ToString()} value {BitConverter.ToString(value)} and response {withResponse}");
            var nativeCharacteristic = characteristic.GetNativeCharacteristic();

            nativeCharacteristic.SetValue(value);
            // Default requests an acknowledged write, while NoResponse sends a write command
            // without acknowledgement.
            nativeCharacteristic.WriteType = withResponse ? GattWriteType.Default : GattWriteType.NoResponse;

            // This checks only whether the request was started. The result of an acknowledged
            // write comes later through OnCharacteristicValueWrite.
            if (!_bluetoothGatt.WriteCharacteristic(nativeCharacteristic))
                throw new Exception("GATT Write failed");
        }

        /// <summary>
        /// With the default true, it throws unless connected. With false, it throws if already
        /// connected. The other two combinations pass silently.
        /// </summary>
        private void CheckForConnection(bool establishedConnection = true)
        {
            if (_deviceConnectionEstablished && !establishedConnection)
                throw new InvalidOperationException("Connection is already established");

            if (!_deviceConnectionEstablished && establishedConnection)
                throw new InvalidOperationException("Connection hasn't been established");
        }

        private void HandleCallback(object sender, GattConnectionStateChangedEventArgs e)
        {
            // Every event that is not a successful transition to Connected is reported as a
            // disconnection, including failed connection attempts.
            if (e.Success && e.NewState == DeviceState.Connected)
                OnConnected?.Invoke(this, new EventArgs());
            else
                OnDisconnected?.Invoke(this, new EventArgs());
        }

        private void HandleCallback(object sender, ServicesDiscoveredEventArgs e)
        {
            // The list is cached before the event is raised, so handlers that call
            // GetDiscoveredServices see the new list.
            _discoveredServices = e.Services;
            OnServicesDiscovered?.Invoke(this, e);
        }

        /// <summary>
        /// This overload receives the forwarder's characteristic-changed events.
        /// </summary>
        private void HandleCallback(object sender, CharacteristicUpdatedEventArgs e)
        {
            OnCharacteristicValueUpdate?.Invoke(this, e);
        }

        private void HandleReadCallback(object sender, CharacteristicUpdatedEventArgs e)
        {
            OnCharacteristicValueRead?.Invoke(this, e);
        }

        private void HandleWriteCallback(object sender, CharacteristicUpdatedEventArgs e)
        {
            OnCharacteristicValueWrite?.Invoke(this, e);
        }

        private void HandleCallback(object sender, DescriptorUpdatedEventArgs e)
        {
            OnDescriptorValueUpdate?.Invoke(this, e);
        }
    }
}
