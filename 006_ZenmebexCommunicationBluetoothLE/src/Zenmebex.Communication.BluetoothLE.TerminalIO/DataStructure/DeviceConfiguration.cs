/*
 * Defines a 15-byte configuration block of eight single-byte fields followed by 7 reserved bytes;
 * it is the first nested block in IPressDataPhysical.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct DeviceConfiguration
    {
        public byte Valve;
        public byte PressureSensor;
        public byte BluetoothModule;
        public byte GSMModule;
        public byte OLEDModule;
        public byte Manufacturer;
        public byte RTC;
        public byte Active;

        [FieldSize(7)]
        public byte[] Reserved;
    }
}
