using System;
using System.Linq;
using System.Threading.Tasks;
using Zenmebex.Logging;

namespace Zenmebex.Communication.BluetoothLE
{
    public class BluetoothLEConnection
    {
        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;

        private IBluetoothLEAdapter _adapter;

        private CharacteristicSubscriptions _subscriptions;

        private IGatt _gatt;


        public BluetoothLEConnection(IBluetoothLEAdapter adapter, IGatt gatt)
        {
            _adapter = adapter;
            _subscriptions = new CharacteristicSubscriptions();
            _gatt = gatt;
            // These handlers are never detached in this class, so the gatt keeps this connection
            // reachable for as long as the gatt lives.
            _gatt.OnConnected += gatt_OnConnected;
            _gatt.OnDisconnected += gatt_OnDisconnected;
            _gatt.OnCharacteristicValueUpdate += gatt_OnCharacteristicValueUpdate;
        }

        private void gatt_OnConnected(object sender, EventArgs e)
        {
            // The event is raised again with this connection as the sender instead of the gatt.
            OnConnected?.Invoke(this, new EventArgs());
        }

        private void gatt_OnDisconnected(object sender, EventArgs e)
        {
            OnDisconnected?.Invoke(this, new EventArgs());
        }
        
        private void gatt_OnCharacteristicValueUpdate(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Each callback runs in its own try block, so one throwing callback is logged and the
            // rest still run.
            foreach (
                var callback in
                    _subscriptions.GetCallbacks(e.Characteristic))
            {
                try
                {
                    callback(e.Characteristic.Value);
                }
                catch (Exception exception)
                {
                    Logger.WriteToLog(exception, LogLevel.Error, "OnCharacteristicValueUpdate",
                        "BluetoothLEConnection.cs", 48);
                }
            }
        }

        /// <summary>
        /// Reads a value of the given characteristic
        /// </summary>
        /// <param name="characteristic">The characteristic</param>
        /// <returns>The Value of the characteristic</returns>
        public async Task<byte[]> ReadValueAsync(IBluetoothLECharacteristic characteristic)
        {
            var tcs = new TaskCompletionSource<byte[]>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);
            EventHandler<CharacteristicUpdatedEventArgs> callback = (sender, args) =>
            {
                // Only a reply for the same uuid completes this read. Concurrent reads of one
                // characteristic all take the first value returned.
                if (args.Characteristic != null && args.Characteristic.Uuid == characteristic.Uuid)
                {
                    // TrySetResult ignores later replies once the task has completed or been
                    // canceled.
                    tcs.TrySetResult(args.Characteristic.Value);
                }
            };
            // The handler is attached before the read is issued so a reply raised during the call
            // is still seen. The finally block detaches it so later reads don't complete this
            // finished source.
            _gatt.OnCharacteristicValueRead += callback;
            try
            {
                _gatt.ReadCharacteristicValue(characteristic);
                return await tcs.Task;
            }
            catch (TaskCanceledException)
            {
                // A canceled wait is reported as a CharacteristicUpdatedException rather than a
                // TaskCanceledException.
                throw new CharacteristicUpdatedException("Characteristic Update was canceled");
            }
            finally
            {
                _gatt.OnCharacteristicValueRead -= callback;
            }
        }

      
        /// <summary>
        /// Writes a value to a characteristic. This method is a straigt mapping to the sepcified
        /// functionality of the CoreBluetoothLE Framework
        /// </summary>
        /// <param name="characteristic">The characteristic to write to</param>
        /// <param name="value">The value to write</param>
        /// <param name="withResponse">true if you want to wait the response from the peripheral</param>
        /// <returns>The task when the result's completed</returns>
        public async Task WriteValueAsync(IBluetoothLECharacteristic characteristic, byte[] value, bool withResponse)
        {
            var tcs = new TaskCompletionSource<object>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);
            EventHandler<CharacteristicUpdatedEventArgs> callback = (sender, args) =>
            {
                if (args.Characteristic.Uuid == characteristic.Uuid)
                {
                    tcs.TrySetResult(null);
                }
            };
            _gatt.OnCharacteristicValueWrite += callback;
            try
            {
                _gatt.WriteCharacteristicValue(characteristic, value, withResponse);
                await tcs.Task;
            }
            catch (Exception e)
            {
                Logger.WriteToLog($"Writing Characteristic Value exception: {e.Message}", LogLevel.Critical, "WriteValueAsync", "BluetoothLEConnection.cs", 149);
                // Rethrows the original exception with its stack trace after logging it.
                throw;
            }
            finally
            {
                _gatt.OnCharacteristicValueWrite -= callback;
            }
        }

   /// <summary>
        /// Disconnects the connection to the bluetooth device
        /// </summary>
        /// <returns></returns>
        public async Task DisconnectAsync()
        {
            // First, unsubscribe from all subscribed characteristics
            await UnsubscribeAllCharacteristicsAsync();

            // Finally disconnect
            await Task.Run(() => CloseConnection());
        }

   /// <summary>
        /// Unsubscribes from all subscribed characteristics
        /// </summary>
        /// <returns></returns>
        private async Task UnsubscribeAllCharacteristicsAsync()
        {
            // Unsubscribes run one at a time. Each waits for any descriptor update, so running
            // them in parallel would let one reply complete several waits.
            foreach (var characteristic in _subscriptions.GetSubscribedCharacteristics())
            {
                await UnsubscribeCharacteristicAsync(characteristic);
            }
        }

        /// <summary>
        /// Subscribes to changes in the characteristics value and writes the value change to a callback method
        /// </summary>
        /// <param name="subscriptionType">The subscription of change (notification or indication)</param>
        /// <param name="characteristic">The characteristic to subscribe to</param>
        /// <param name="callback">The callback to write the retrieved values to</param>
        /// <returns>The task when the result's completed</returns>
        public async Task SubscribeCharacteristicAsync(SubscriptionType subscriptionType, IBluetoothLECharacteristic characteristic, Action<byte[]> callback)
        {
            var tcs = new TaskCompletionSource<bool>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);
            // Any descriptor update completes this wait, whichever characteristic it belongs to.
            EventHandler<DescriptorUpdatedEventArgs> handler = (sender, args) =>
            {
                tcs.TrySetResult(true);
            };
            _gatt.OnDescriptorValueUpdate += handler;
            // The callback is registered before the subscribe request so values that arrive right
            // after the peripheral enables updates are not lost. It is removed again if the
            // request fails or is canceled.
            _subscriptions.Add(characteristic, callback);
            try
            {
                _gatt.SubscribeCharacteristic(subscriptionType, characteristic);
                await tcs.Task;
            }
            catch
            {
                _subscriptions.Remove(characteristic);
                throw;
            }
            finally
            {
                _gatt.OnDescriptorValueUpdate -= handler;
            }
        }

        /// <summary>
        /// Unsubscribes to changes in the characteristics value
        /// </summary>
        /// <param name="characteristic">The characteristic to subscribe to</param>
        /// <returns>The task when the result's completed</returns>
        public async Task UnsubscribeCharacteristicAsync(IBluetoothLECharacteristic characteristic)
        {
            var tcs = new TaskCompletionSource<bool>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);
            EventHandler<DescriptorUpdatedEventArgs> handler = (sender, args) =>
            {
                tcs.TrySetResult(true);
            };
            _gatt.OnDescriptorValueUpdate += handler;
            // The callback is removed before the request, so no values reach it afterwards. It is
            // not restored if unsubscribing fails.
            _subscriptions.Remove(characteristic);
            try
            {
                _gatt.UnsubscribeCharacteristic(characteristic);
                await tcs.Task;
            }
            finally
            {
                _gatt.OnDescriptorValueUpdate -= handler;
            }
        }

        /// <summary>
        /// Discovers the services of the bluetooth device and gets the service by the given uuid
        /// </summary>
        /// <param name="serviceUuid">The uuid of the service to search for</param>
        /// <returns>null, if no service was found, the service object otherwise</returns>
        public async Task<IBluetoothLEService> GetServiceAsync(string serviceUuid)
        {
            // Lowercased once so the equality test below ignores case.
            serviceUuid = serviceUuid.ToLowerInvariant();

            var tcs = new TaskCompletionSource<IBluetoothLEService>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);

            EventHandler<ServicesDiscoveredEventArgs> callback = (sender, args) =>
            {
                // The first service whose uuid equals the argument, ignoring case, or contains the
                // lowercased argument is chosen. A short uuid can match a longer one. The result
                // is null if nothing matches.
                var service = _gatt.GetDiscoveredServices().FirstOrDefault(d => d.Uuid.ToLowerInvariant() == serviceUuid || d.Uuid.Contains(serviceUuid));
                tcs.TrySetResult(service);
            };
            _gatt.OnServicesDiscovered += callback;
            try
            {
                _gatt.DiscoverServices();
                return await tcs.Task;
            }
            finally
            {
                _gatt.OnServicesDiscovered -= callback;
            }
        }

        /// <summary>
        /// Checks whether the device supports the service.
        /// </summary>
        /// <returns>true, if the service was found.</returns>
        /// <param name="device">Device.</param>
        /// <param name="serviceUuid">Service guid.</param>
        public async Task<bool> SupportsService(IBluetoothLEDevice device, string serviceUuid)
        {
            var tcs = new TaskCompletionSource<bool>();
            tcs.AddTimeout(Constants.DefaultBluetoothCommandTimeout);

            EventHandler<ServicesDiscoveredEventArgs> callback = (sender, args) =>
            {
                // Unlike GetServiceAsync, this needs an exact uuid match and ignores case.
                tcs.TrySetResult(_gatt.GetDiscoveredServices().Any(s => string.Equals(s.Uuid, serviceUuid, StringComparison.OrdinalIgnoreCase)));
            };
            _gatt.OnServicesDiscovered += callback;
            try
            {
                _gatt.DiscoverServices();
                return await tcs.Task;
            }
            finally
            {
                _gatt.OnServicesDiscovered -= callback;
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        private void CloseConnection()
        {
            _gatt.Disconnect();
        }

    }
}
