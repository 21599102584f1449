/*
 * Shared Bluetooth LE adapter logic: each public call hands the platform work to an abstract hook,
 * then raises an event or stores the result. ConnectAsync stops discovery, awaits the platform
 * connection, wraps the returned GATT object in a BluetoothLEConnection attached to the device,
 * and only then raises the connected event. Subclasses report discoveries, disconnections and scan
 * errors through the protected raise helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    public abstract class BluetoothLEAdapterBase : IBluetoothLEAdapter
    {
        public bool IsBluetoothAvailable { get; protected set; }
        public virtual bool IsBluetoothEnabled { get; protected set; }

        protected abstract void StartDiscoveringInternal(IEnumerable<string> serviceUuids);
        protected abstract void StopDiscoveringInternal();

        public event EventHandler OnDiscoveringStarted;
        public event EventHandler OnDiscoveringStopped;
        public event EventHandler OnDiscoveringError;

        public event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered;
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected;
        public event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected;

        public async Task ConnectAsync(BluetoothLEDevice device)
        {
            // StopDiscovering does not check for a running scan, so every connect also raises
            // OnDiscoveringStopped.
            this.StopDiscovering();

            // If the platform connect throws, the exception reaches the caller before any
            // connection is attached or any event is raised.
            var connectionResult = await this.ConnectInternalAsync(device);
            var connection = new BluetoothLEConnection(this, connectionResult.Gatt);
            device.SetConnection(connection);
            this.RaiseOnDeviceConnected(this, new DeviceConnectionEventArgs(device, DeviceConnectionEventArgs.ConnectionState.Connected));
        }

        protected abstract Task<GattConnectionResult> ConnectInternalAsync(IBluetoothLEDevice device);

        public void Disconnect(IBluetoothLEDevice device)
        {
            this.DisconnectInternal(device);
        }

        public async Task DisconnectAsync(IBluetoothLEDevice device)
        {
            await this.DisconnectInternalAsync(device);
        }

        protected abstract void DisconnectInternal(IBluetoothLEDevice device);
        protected abstract Task DisconnectInternalAsync(IBluetoothLEDevice device);

        protected abstract Task<bool> RequestEnableBluetoothInternal();

        public void StartDiscovering(IEnumerable<string> serviceUuids)
        {
            this.StartDiscoveringInternal(serviceUuids);

            // The started event fires only after StartDiscoveringInternal returns without
            // throwing.
            this.OnDiscoveringStarted?.Invoke(this, new EventArgs());
        }


        public void StopDiscovering()
        {
            this.StopDiscoveringInternal();

            this.OnDiscoveringStopped?.Invoke(this, new EventArgs());
        }

        public async Task RequestEnableBluetoothAsync()
        {
            // The property takes whatever the platform request reports, so a refused request
            // leaves it false.
            IsBluetoothEnabled = await this.RequestEnableBluetoothInternal();
        }

        #region RaiseEvents

        /// <summary>
        /// C# events can only be invoked inside their declaring class, so subclasses need these
        /// helpers to raise them.
        /// </summary>
        protected void RaiseOnDeviceConnected(object sender, DeviceConnectionEventArgs args)
        {
            this.OnDeviceConnected?.Invoke(sender, args);
        }

        protected void RaiseOnDeviceDisconnected(object sender, DeviceConnectionEventArgs args)
        {
            this.OnDeviceDisconnected?.Invoke(sender, args);
        }

        protected void RaiseOnDeviceDiscovered(object sender, DeviceDiscoveredEventArgs args)
        {
            this.OnDeviceDiscovered?.Invoke(sender, args);
        }

        protected void RaiseOnDiscoveringError(object sender, EventArgs args)
        {
            // Discovery errors are reported only through this helper; StartDiscovering and
            // StopDiscovering never raise this event themselves.
            this.OnDiscoveringError?.Invoke(sender, args);
        }

        #endregion
    }
}
