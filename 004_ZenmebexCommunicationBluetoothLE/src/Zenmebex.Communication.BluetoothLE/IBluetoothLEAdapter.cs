using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    public interface IBluetoothLEAdapter
    {
        /// <summary>
        /// Gets a value indicating whether this instance is bluetooth available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bluetooth available; otherwise, <c>false</c>.
        /// </value>
        bool IsBluetoothAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is bluetooth enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bluetooth enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsBluetoothEnabled { get; }

        #region Methods
        /// <summary>
        /// Start discovering for nearby devices. <see cref="OnDeviceDiscovered"/> will be raised whenever a new device is found.
        /// </summary>
        void StartDiscovering(IEnumerable<string> serviceUuids);

        /// <summary>
        /// Stop discovering.
        /// </summary>
        void StopDiscovering();

        /// <summary>
        /// Connect to device. Will not return 'until' the connection have been successfully completed or timedout.
        /// </summary>
        Task ConnectAsync(BluetoothLEDevice device);

        /// <summary>
        /// Disconnect a previously connected device.
        /// </summary>
        void Disconnect(IBluetoothLEDevice device);

        /// <summary>
        /// Disconnect a previously connected device.
        /// </summary>
        Task DisconnectAsync(IBluetoothLEDevice device);



        /// <summary>
        /// Request to enable bluetooth.
        /// </summary>
        Task RequestEnableBluetoothAsync();
        #endregion

        #region Events
        /// <summary>
        /// Event that fire when discovering has started.
        /// </summary>
        event EventHandler OnDiscoveringStarted;

        /// <summary>
        /// Event that fire when discovering has stopped.
        /// </summary>
        event EventHandler OnDiscoveringStopped;

        /// <summary>
        /// Event that fire when an error occurs during discovering.
        /// </summary>
        event EventHandler OnDiscoveringError;

        /// <summary>
        /// Event that fire when device is discovered during scanning.
        /// </summary>
        event EventHandler<DeviceDiscoveredEventArgs> OnDeviceDiscovered;

        /// <summary>
        /// Event that fire when device is connected.
        /// </summary>
        event EventHandler<DeviceConnectionEventArgs> OnDeviceConnected;

        /// <summary>
        /// Event that fire when device is disconnected.
        /// </summary>
        event EventHandler<DeviceConnectionEventArgs> OnDeviceDisconnected;
        #endregion
    }
}
