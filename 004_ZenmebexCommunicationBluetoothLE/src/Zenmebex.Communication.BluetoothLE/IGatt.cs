/*
 * Declares the GATT operations on one device and the events they pair with. Every method returns
 * void, so read values, write results and discovered services can only reach the caller through
 * the events. DiscoverServices starts a discovery, and GetDiscoveredServices returns what the last
 * one found.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// Values start at 1, so a default SubscriptionType of 0 matches neither member.
    /// </summary>
    public enum SubscriptionType
    {
        Notification=1,
        Indication=2
    }
    public interface IGatt
    {
        event EventHandler OnConnected;

        event EventHandler OnDisconnected;

        event EventHandler<ServicesDiscoveredEventArgs> OnServicesDiscovered;

        /// <summary>
        /// Update, read and write events share one argument type, so one handler can serve all
        /// three.
        /// </summary>
        event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueUpdate;

        event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueRead;

        event EventHandler<CharacteristicUpdatedEventArgs> OnCharacteristicValueWrite;

        event EventHandler<DescriptorUpdatedEventArgs> OnDescriptorValueUpdate;

        /// <summary>
        /// Disconnect from the device.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Will initiate the bluetooth-gatt discovery mechanism.
        /// </summary>
        void DiscoverServices();

        /// <summary>
        /// Gets the services found by the last discovery.
        /// </summary>
        IEnumerable<IBluetoothLEService> GetDiscoveredServices();

        void ReadCharacteristicValue(IBluetoothLECharacteristic characteristic);

        void WriteCharacteristicValue(IBluetoothLECharacteristic characteristic, byte[] value, bool withResponse);

        /// <summary>
        /// subscriptionType selects notification or indication for this characteristic.
        /// </summary>
        void SubscribeCharacteristic(SubscriptionType subscriptionType, IBluetoothLECharacteristic characteristic);

        void UnsubscribeCharacteristic(IBluetoothLECharacteristic characteristic);
    }
}
