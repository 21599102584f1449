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
    private readonly BluetoothLEAdapter _device;
    public ScanResultForwarder(BluetoothLEAdapter device)
    {
        _device = device;
    }
    public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
    {
        var dev = new DeviceDiscoveredEventArgs(result.ToLEDevice(_device), result.ScanRecord.GetBytes());

        _device.HandleDeviceDiscovered(this, dev);
    }

    public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
    {
        _device.HandleScanFailure(errorCode);
    }
}
