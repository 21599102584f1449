/*
 * Turns Android GATT callbacks for one connection into the library's own events. Each override
 * maps the Android status to a success flag, converts the Android objects into LE types through
 * extension methods, and then raises a matching private event. Other code can subscribe only
 * through the internal Add/Remove method pairs, because the events are private. Characteristic
 * reads, writes and change notifications are also logged with their UUID and data bytes in hex.
 */
using Android.Bluetooth;
using Android.Runtime;
using System;
using System.Linq;
using Java.Lang;
using Zenmebex.Logging;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;

internal sealed class GattEventForwarder : BluetoothGattCallback
{
    private readonly Gatt _gatt;

    private event EventHandler<GattConnectionStateChangedEventArgs> ConnectionStateChanged;
    private event EventHandler<ServicesDiscoveredEventArgs> ServicesDiscovered;
    private event EventHandler<CharacteristicUpdatedEventArgs> CharacteristicChanged;
    private event EventHandler<CharacteristicUpdatedEventArgs> CharacteristicRead;
    private event EventHandler<CharacteristicUpdatedEventArgs> CharacteristicWritten;
    private event EventHandler<DescriptorUpdatedEventArgs> DescriptorWritten;

    public GattEventForwarder(Gatt gatt)
    {
        _gatt = gatt;
    }

    public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
    {
        DeviceState state;
        // The Android profile state is mapped one-to-one onto DeviceState. Any other value throws
        // ArgumentException before an event is raised, so subscribers never see an unmapped state.
        switch (newState)
        {
            case ProfileState.Connected:
                state = DeviceState.Connected;
                break;
            case ProfileState.Connecting:
                state = DeviceState.Connecting;
                break;
            case ProfileState.Disconnected:
                state = DeviceState.Disconnected;
                break;
            case ProfileState.Disconnecting:
                state = DeviceState.Disconnecting;
                break;
            default:
                throw new ArgumentException("Wrong newState");

        }
        // Only GattStatus.Success counts as success. Any other status still raises the event with
        // the new state, but the flag is false, so handlers must check both values.
        var eventArgs = new GattConnectionStateChangedEventArgs(status == GattStatus.Success, state);
        ConnectionStateChanged?.Invoke(this, eventArgs);
    }

    public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
    {
        // Every service the stack reports is converted and copied into an array when the callback
        // runs. Handlers get that array, not the live Android list.
        var eventArgs = new ServicesDiscoveredEventArgs(status == GattStatus.Success, gatt.Services.Select(x => x.ToLEService()).ToArray());
        ServicesDiscovered?.Invoke(this, eventArgs);
    }

    public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
    {
        // GetValue can give null here, so an empty array is used in its place and the log shows no
        // data. BitConverter formats bytes as dash-separated hex, so {0x01, 0xAB} logs as "01-AB".
        Logger.WriteToLog($"Read Char {characteristic.Uuid} Data {BitConverter.ToString(characteristic.GetValue() ?? new byte[0])}");
        var eventArgs = new CharacteristicUpdatedEventArgs(status == GattStatus.Success, characteristic.ToLECharacteristic());
        CharacteristicRead?.Invoke(this, eventArgs);
    }

    public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
    {
        Logger.WriteToLog($"Wrote Char {characteristic.Uuid} Data {BitConverter.ToString(characteristic.GetValue())}");
        var eventArgs = new CharacteristicUpdatedEventArgs(status == GattStatus.Success, characteristic.ToLECharacteristic());
        CharacteristicWritten?.Invoke(this, eventArgs);
    }

    public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
    {
        // A logging failure is caught here so that the change notification is still raised below.
        try
        {
            Logger.WriteToLog($"Char Changed {characteristic.Uuid} Data {BitConverter.ToString(characteristic.GetValue())}");
        }
        catch
        {
            Logger.WriteToLog("Char Changed Data Error");
        }

        // Android passes no status for a notification, so it is always reported as successful.
        var eventArgs = new CharacteristicUpdatedEventArgs(true, characteristic.ToLECharacteristic());
        CharacteristicChanged?.Invoke(this, eventArgs);
    }

    public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
    {
        var eventArgs = new DescriptorUpdatedEventArgs(status == GattStatus.Success, descriptor.ToLEDescriptor());
        DescriptorWritten?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// The events are private, so these paired methods are the only way to subscribe. Removing a
    /// handler that was never added leaves the event unchanged.
    /// </summary>
    internal void AddConnectionStateChangedHandler(EventHandler<GattConnectionStateChangedEventArgs> handler)
    {
        ConnectionStateChanged += handler;
    }

    internal void RemoveConnectionStateChangedHandler(EventHandler<GattConnectionStateChangedEventArgs> handler)
    {
        ConnectionStateChanged -= handler;
    }

    internal void AddServicesDiscoveredHandler(EventHandler<ServicesDiscoveredEventArgs> handler)
    {
        ServicesDiscovered += handler;
    }

    internal void RemoveServicesDiscoveredHandler(EventHandler<ServicesDiscoveredEventArgs> handler)
    {
        ServicesDiscovered -= handler;
    }

    internal void AddCharacteristicChangedHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicChanged += handler;
    }

    internal void RemoveCharacteristicChangedHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicChanged -= handler;
    }

    internal void AddCharacteristicReadHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicRead += handler;
    }

    internal void RemoveCharacteristicReadHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicRead -= handler;
    }

    internal void AddCharacteristicWrittenHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicWritten += handler;
    }

    internal void RemoveCharacteristicWrittenHandler(EventHandler<CharacteristicUpdatedEventArgs> handler)
    {
        CharacteristicWritten -= handler;
    }

    internal void AddDescriptorWrittenHandler(EventHandler<DescriptorUpdatedEventArgs> handler)
    {
        DescriptorWritten += handler;
    }

    internal void RemoveDescriptorWrittenHandler(EventHandler<DescriptorUpdatedEventArgs> handler)
    {
        DescriptorWritten -= handler;
    }
}
