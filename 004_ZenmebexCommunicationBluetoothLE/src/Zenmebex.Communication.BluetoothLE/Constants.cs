namespace Zenmebex.Communication.BluetoothLE
{
    /// <summary>
    /// The base UUID is the 128-bit form into which Bluetooth 16-bit assigned numbers are placed;
    /// 0x2902 is such a number. Timeouts are milliseconds.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Bluetooth 16 bit/128 bit shortcode.
        /// </summary>
        public const string BluetoothBaseUuid = "00000000-0000-1000-8000-00805F9B34FB";

        /// <summary>
        /// Bluetooth descriptor uuid.
        /// </summary>
        public const string ClientCharacteristicConfigurationDescriptorUuid =
            "00002902-0000-1000-8000-00805F9B34fB";

        /// <summary>
        /// Default timeout(ms) for commands in bluetooth.
        /// </summary>
        public const int DefaultBluetoothCommandTimeout = 5000;

        /// <summary>
        /// Default timeout(ms) for connecting a bluetooth device.
        /// </summary>
        public const int DefaultBluetoothConnectionTimeout = 10000;
    }
}
