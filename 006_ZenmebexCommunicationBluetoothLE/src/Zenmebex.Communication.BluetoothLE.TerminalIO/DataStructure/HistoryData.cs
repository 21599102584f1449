/*
 * Describes one 40-byte history entry: identifiers, date, temperature, pressure, timing, voltage,
 * current, stop and info fields, and a position with its precision byte, ending in 4 reserved
 * bytes.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct HistoryData
    {
        [FieldSize(4)]
        public byte[] ToolOperationID;
        [FieldSize(4)]
        public byte[] OperationDate;
        /// <summary>
        /// Temperature is a single byte, unlike the 4-byte Pressure after it, so it holds at most
        /// 256 distinct values.
        /// </summary>
        public byte Temperature;
        [FieldSize(4)]
        public byte[] Pressure;
        [FieldSize(4)]
        public byte[] OperatingTime;
        [FieldSize(2)]
        public byte[] BatteryVoltageMain;
        [FieldSize(4)]
        public byte[] CurrentConsumption;
        [FieldSize(2)]
        public byte[] OperationStop;
        [FieldSize(2)]
        public byte[] OperationInfo;
        [FieldSize(4)]
        public byte[] Latitude;
        [FieldSize(4)]
        public byte[] Longitude;
        public byte Precision;
        [FieldSize(4)]
        public byte[] Reserved;
    }
}
