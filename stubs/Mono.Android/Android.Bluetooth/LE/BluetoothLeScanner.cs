// Stand-in for Xamarin.Android's Android.Bluetooth.LE.BluetoothLeScanner (Mono.Android): scans the simulated radio (BluetoothRadio),
// reporting every matching peripheral again and again while the scan runs.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Bluetooth.LE
{
    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        private readonly Dictionary<ScanCallback, CancellationTokenSource> _scans = new Dictionary<ScanCallback, CancellationTokenSource>();

        internal BluetoothLeScanner()
        {
        }

        /// <summary>
        /// Settings are ignored, and a scan starts even while Bluetooth is off; Android throws
        /// IllegalStateException when the adapter is not on.
        /// </summary>
        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            lock (_scans)
            {
                if (_scans.ContainsKey(callback))
                {
                    Task.Run(() => callback.OnScanFailed(ScanFailure.AlreadyStarted));
                    return;
                }
                var uuids = filters?.Where(f => f.ServiceUuid != null).Select(f => f.ServiceUuid.Uuid.ToString()).ToList();
                _scans[callback] = BluetoothRadio.Scan(
                    d => uuids == null || uuids.Count == 0 || d.Peripheral.AdvertisedServiceUuids.Any(a => uuids.Any(u => BluetoothRadio.SameUuid(a, u))),
                    (device, rssi, advertisement) => callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(device, rssi, advertisement)));
            }
        }

        public void StopScan(ScanCallback callback)
        {
            lock (_scans)
            {
                if (_scans.TryGetValue(callback, out var scan))
                    scan.Cancel();
                _scans.Remove(callback);
            }
        }
    }
}
