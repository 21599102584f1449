// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothAdapter (Mono.Android): the phone's Bluetooth, over the simulated radio (BluetoothRadio).
// On by default; the host turns it off with Disable() and on with Enable() (when the user accepts the "turn on Bluetooth" request).
using System.Collections.Generic;
using System.Threading;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly BluetoothAdapter _default = new BluetoothAdapter();
        private readonly Dictionary<ILeScanCallback, CancellationTokenSource> _legacyScans = new Dictionary<ILeScanCallback, CancellationTokenSource>();
        private volatile bool _enabled = true;

        private BluetoothAdapter()
        {
            BluetoothLeScanner = new LE.BluetoothLeScanner();
        }

        public static BluetoothAdapter DefaultAdapter => _default;

        public bool IsEnabled => _enabled;

        /// <summary>
        /// Fixed to true here, whereas on Android both values depend on what the phone's Bluetooth
        /// chip supports.
        /// </summary>
        public bool IsOffloadedFilteringSupported => true;

        public bool IsOffloadedScanBatchingSupported => true;

        public LE.BluetoothLeScanner BluetoothLeScanner { get; }

        /// <summary>
        /// The adapter counts as on as soon as this returns, whereas Android only starts turning it
        /// on and reports the new state later.
        /// </summary>
        public bool Enable()
        {
            _enabled = true;
            return true;
        }

        public bool Disable()
        {
            _enabled = false;
            return true;
        }

        public bool StartLeScan(ILeScanCallback callback)
        {
            lock (_legacyScans)
            {
                if (!_enabled || _legacyScans.ContainsKey(callback))
                    return false;
                _legacyScans[callback] = BluetoothRadio.Scan(d => true, callback.OnLeScan);
                return true;
            }
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (_legacyScans)
            {
                if (_legacyScans.TryGetValue(callback, out var scan))
                    scan.Cancel();
                _legacyScans.Remove(callback);
            }
        }

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }
}
