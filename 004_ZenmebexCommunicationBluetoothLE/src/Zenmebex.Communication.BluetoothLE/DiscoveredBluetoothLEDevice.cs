/*
 * Wraps a discovered device with the local time it was last seen. The constructor stamps the
 * creation time, and the internal parameterless UpdateLastDiscovered resets that time to now.
 */
using System;

namespace Zenmebex.Communication.BluetoothLE
{
    public class DiscoveredBluetoothLEDevice
    {
        DateTime _lastDiscovered;
        readonly IBluetoothLEDevice _device;
        internal DiscoveredBluetoothLEDevice(IBluetoothLEDevice device)
        {
            // The stamp uses local time, not UTC.
            UpdateLastDiscovered(DateTime.Now);
            _device = device;
        }

        public DateTime LastDiscovered { get { return _lastDiscovered; } }
        void UpdateLastDiscovered(DateTime lastDiscovered)
        {
            _lastDiscovered = lastDiscovered;
        }

        public IBluetoothLEDevice Device { get { return _device; } }
        internal void UpdateLastDiscovered() { UpdateLastDiscovered(DateTime.Now);
        }
    }
}
