/*
 * Receives results from Android's newer scanner API and forwards them to the owning adapter. Each
 * result becomes a discovery event that carries the converted device and the raw scan-record
 * bytes.
 */
using System;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.OS;
using Android.Runtime;
using Zenmebex.Logging;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.Droid;

internal sealed class ScanResultForwarder : Android.Bluetooth.LE.ScanCallback
{
    private readonly BluetoothLEAdapter _adapter;
    public ScanResultForwarder(BluetoothLEAdapter adapter)
    {
        _adapter = adapter;
    }
    public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
    {
        // The whole ScanResult is converted, not only its device, and the advertisement is passed
        // on as raw bytes.
        var args = new DeviceDiscoveredEventArgs(result.ToLEDevice(_adapter), result.ScanRecord.GetBytes());

        _adapter.HandleDeviceDiscovered(this, args);
    }

    public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
    {
        // A scan failure raises no discovery event. The Android error code is passed to the
        // adapter unchanged.
        _adapter.HandleScanFailure(errorCode);
    }
}
