using System;
using Android.Bluetooth;
using Java.Lang;
using Java.Util;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;
using Object = Java.Lang.Object;

internal sealed class LegacyScanForwarder : Object, BluetoothAdapter.ILeScanCallback
{
    private readonly BluetoothLEAdapter _device;

    public LegacyScanForwarder(BluetoothLEAdapter device)
    {
        _device = device;
    }

    public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
    {
        var uuids = device.GetUuids();

        var args = new DeviceDiscoveredEventArgs(device.ToLEDevice(_device, rssi), scanRecord);

        _device.HandleDeviceDiscovered(this, args);
    }
}
