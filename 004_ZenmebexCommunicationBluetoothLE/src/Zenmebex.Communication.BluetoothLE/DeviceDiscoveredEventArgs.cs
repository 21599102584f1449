/*
 * Carries a newly discovered device with its raw advertisement bytes; both are read-only after
 * construction, and the bytes may be null.
 */
namespace Zenmebex.Communication.BluetoothLE
{
    public class DeviceDiscoveredEventArgs
    {
        public DeviceDiscoveredEventArgs(IBluetoothLEDevice device, byte[] advertismentData)
        {
            this._DiscoveredDevice = device;
            // The array is stored as given, not copied, so later changes to it by the caller
            // appear through AdvertismentData.
            _AdvertismentData = advertismentData;
        }

        private readonly IBluetoothLEDevice _DiscoveredDevice;

        public IBluetoothLEDevice DiscoveredDevice { get { return _DiscoveredDevice; } }

        private readonly byte[] _AdvertismentData;

        /// <summary>
        /// Gets the advertisment data (May be null)
        /// </summary>
        /// <value>The advertisment data.</value>
        public byte[] AdvertismentData { get { return _AdvertismentData; } }
    }
}
