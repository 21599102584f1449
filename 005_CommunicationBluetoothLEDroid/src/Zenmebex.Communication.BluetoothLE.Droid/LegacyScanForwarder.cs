/*
 * Receives results from Android's older adapter-level LE scan. Each report's device, RSSI and raw
 * advertisement bytes become a discovery event, which is passed to the owning adapter.
 */
using System;
using Android.Bluetooth;
using Java.Lang;
using Java.Util;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;
using Object = Java.Lang.Object;

internal sealed class LegacyScanForwarder : Object, BluetoothAdapter.ILeScanCallback
{
    private readonly BluetoothLEAdapter _adapter;

    public LegacyScanForwarder(BluetoothLEAdapter adapter)
    {
        _adapter = adapter;
    }

    public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
    {
        // The RSSI from the callback is passed into the device conversion together with the
        // adapter.
        var args = new DeviceDiscoveredEventArgs(device.ToLEDevice(_adapter, rssi), scanRecord);

        _adapter.HandleDeviceDiscovered(this, args);
    }
}
