/*
 * Describes a fixed 40-byte battery settings block as raw fields: one leading byte, fourteen
 * 2-byte values, four single bytes and 7 reserved bytes. Multi-byte values stay as byte arrays, so
 * byte order and scaling are left to whoever reads them. It is embedded as the Battery member of
 * IPressDataPhysical, and a default instance has null arrays until they are filled.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct BatteryData
    {
        public byte BatterySampleStopSamples;
        [FieldSize(2)]
        public byte[] BatteryLevelSampleStop;
        [FieldSize(2)]
        public byte[] BatteryLevelEmpty;
        [FieldSize(2)]
        public byte[] BatteryLevelWarn;
        [FieldSize(2)]
        public byte[] BatteryTemperatureMax;
        [FieldSize(2)]
        public byte[] BatteryTemperatureMaxHysteresis;
        [FieldSize(2)]
        public byte[] BatteryTemperatureLow;
        [FieldSize(2)]
        public byte[] BatteryTemperatureLowHysteresis;
        [FieldSize(2)]
        public byte[] BatteryLevel1;
        [FieldSize(2)]
        public byte[] BatteryLevel2;
        [FieldSize(2)]
        public byte[] BatteryLevel3;
        [FieldSize(2)]
        public byte[] BatteryLevel4;
        [FieldSize(2)]
        public byte[] BatteryLevelRequestInterval;
        [FieldSize(2)]
        public byte[] BatteryLevelError;
        [FieldSize(2)]
        public byte[] BatteryLevelErrorInMs;
        public byte TotalBatteryCapacity;
        public byte WarningReservesAutoTracking;
        public byte AutoTrackingReserves;
        public byte SleepReserves;
        /// <summary>
        /// Growing or shrinking Reserved changes the 40-byte total and every offset after Battery
        /// in IPressDataPhysical.
        /// </summary>
        [FieldSize(7)]
        public byte[] Reserved;
    }
}
