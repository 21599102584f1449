// Stand-in only, no Android counterpart: the simulated radio behind the Android.Bluetooth stand-in.
// Simulated peripherals (e.g. stubs/PressTool) register here; scans find them and BluetoothDevice.ConnectGatt links to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
    /// <summary>A device on the air, as the simulated radio sees it.</summary>
    public interface ISimulatedPeripheral
    {
        /// <summary>MAC address, e.g. "00:1A:7D:DA:71:13".</summary>
        string Address { get; }

        /// <summary>Advertised (complete local) name.</summary>
        string Name { get; }

        /// <summary>Advertised service UUIDs.</summary>
        IEnumerable<string> AdvertisedServiceUuids { get; }

        /// <summary>GATT table: service UUID -> (characteristic UUID -> properties). Notify/Indicate characteristics get the CCCD 0x2902.</summary>
        IDictionary<string, IDictionary<string, GattProperty>> GattTable { get; }

        /// <summary>A central connected.</summary>
        void OnConnected(ISimulatedLink link);

        /// <summary>The central disconnected (or closed its Gatt).</summary>
        void OnDisconnected(ISimulatedLink link);

        /// <summary>The central wrote a characteristic (with or without response).</summary>
        void OnCharacteristicWritten(ISimulatedLink link, string characteristicUuid, byte[] value);
    }

    /// <summary>The peripheral's end of one connection.</summary>
    public interface ISimulatedLink
    {
        /// <summary>Sends a notification or indication; false when the link is down or the central has not enabled it (CCCD and SetCharacteristicNotification).</summary>
        bool Notify(string characteristicUuid, byte[] value);
    }

    /// <summary>The simulated air: the registered peripherals.</summary>
    public static class BluetoothRadio
    {
        /// <summary>Milliseconds between an operation and its callback.</summary>
        internal const int LatencyMs = 3;

        /// <summary>Milliseconds between two advertisements of one peripheral during a scan.</summary>
        internal const int AdvertisingIntervalMs = 200;

        private static readonly List<BluetoothDevice> _devices = new List<BluetoothDevice>();

        public static void Register(ISimulatedPeripheral peripheral)
        {
            lock (_devices)
                _devices.Add(new BluetoothDevice(peripheral));
        }

        internal static bool SameUuid(string a, string b)
        {
            return Guid.Parse(a) == Guid.Parse(b);
        }

        /// <summary>Delivers each advertising peripheral that passes the filter, repeatedly, until the returned source is cancelled.</summary>
        internal static CancellationTokenSource Scan(Func<BluetoothDevice, bool> filter, Action<BluetoothDevice, int, byte[]> deliver)
        {
            var cts = new CancellationTokenSource();
            var random = new Random();
            Task.Run(async () =>
            {
                await Task.Delay(LatencyMs * 5);
                while (!cts.IsCancellationRequested)
                {
                    BluetoothDevice[] devices;
                    lock (_devices)
                        devices = _devices.ToArray();
                    foreach (var device in devices.Where(d => BluetoothAdapter.DefaultAdapter.IsEnabled && filter(d)))
                    {
                        if (cts.IsCancellationRequested)
                            break;
                        try
                        {
                            deliver(device, -45 - (device.Address.GetHashCode() & 15) - random.Next(4), Advertisement(device.Peripheral));
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Debug.WriteLine(e);
                        }
                    }
                    await Task.Delay(AdvertisingIntervalMs);
                }
            });
            return cts;
        }

        /// <summary>The advertising data: flags, complete local name, complete lists of 16-bit and 128-bit service UUIDs.</summary>
        internal static byte[] Advertisement(ISimulatedPeripheral peripheral)
        {
            var bytes = new List<byte> { 2, 0x01, 0x06 };
            var name = System.Text.Encoding.UTF8.GetBytes(peripheral.Name);
            bytes.Add((byte)(name.Length + 1));
            bytes.Add(0x09);
            bytes.AddRange(name);
            foreach (var uuid in peripheral.AdvertisedServiceUuids.Select(Guid.Parse))
            {
                var b = uuid.ToString("D");
                if (b.EndsWith("-0000-1000-8000-00805f9b34fb") && b.StartsWith("0000"))
                    bytes.AddRange(new byte[] { 3, 0x03, Convert.ToByte(b.Substring(6, 2), 16), Convert.ToByte(b.Substring(4, 2), 16) });
                else
                {
                    bytes.Add(17);
                    bytes.Add(0x07);
                    bytes.AddRange(Enumerable.Range(0, 16).Select(i => Convert.ToByte(b.Replace("-", "").Substring(30 - 2 * i, 2), 16)));
                }
            }
            return bytes.ToArray();
        }
    }
}
