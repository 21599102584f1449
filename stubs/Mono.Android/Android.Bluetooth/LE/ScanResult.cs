// Stand-in for Xamarin.Android's Android.Bluetooth.LE.ScanResult and ScanRecord (Mono.Android): one advertisement received from a simulated peripheral.
namespace Android.Bluetooth.LE
{
    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi, byte[] advertisement)
        {
            Device = device;
            Rssi = rssi;
            // The name is copied from the device rather than parsed from the advertisement bytes,
            // as Android does.
            ScanRecord = new ScanRecord(device.Name, advertisement);
        }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }

        public int Rssi { get; }
    }

    public sealed class ScanRecord : Java.Lang.Object
    {
        private readonly byte[] _bytes;

        internal ScanRecord(string deviceName, byte[] bytes)
        {
            DeviceName = deviceName;
            _bytes = bytes;
        }

        public string DeviceName { get; }

        public byte[] GetBytes()
        {
            return _bytes;
        }
    }
}
