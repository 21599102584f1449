/*
 * Lays out a 360-byte counter record: a Valid byte, three 80-byte CounterStatistic blocks for
 * Total, Delta and Project, then temperature, stop-mark, history index, pointer, RTC, runback and
 * identity fields, closed by 21 reserved bytes. The three nested blocks take 240 of those bytes,
 * so any size change in CounterStatistic moves every field that follows them.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct CounterData
    {
        public byte Valid;

        [Structure]
        public CounterStatistic Total;

        [Structure]
        public CounterStatistic Delta;

        [Structure]
        public CounterStatistic Project;

        [FieldSize(2)]
        public byte[] PcbOvertemperatureData;
        [FieldSize(2)]
        public byte[] PcbOvertemperatureMax;

        [FieldSize(2)]
        public byte[] BatteryTemperatureMinCounter;
        [FieldSize(2)]
        public byte[] BatteryTemperatureMin;

        [FieldSize(2)]
        public byte[] BatteryTemperatureMaxCounter;
        [FieldSize(2)]
        public byte[] BatteryTemperatureMax;

        [FieldSize(4)]
        public byte[] StopMarkPressure;
        [FieldSize(2)]
        public byte[] StopMarkTime;

        [FieldSize(4)]
        public byte[] HistorySendIndex;

        [FieldSize(4)]
        public byte[] LastInternetConnection;

        [FieldSize(20)]
        public byte[] FailedCrimpsPointerRunningMotor;
        [FieldSize(20)]
        public byte[] FailedCrimpsPointerNotRunningMotor;

        public byte RTCStatus;

        [FieldSize(10)]
        public byte[] RunbackStopTime;

        public byte MobileIdent_Ident;
        [FieldSize(20)]
        public byte[] MobileIdent_Number;

        /// <summary>
        /// The 21 reserved bytes bring the declared fields from 339 to 360 bytes.
        /// </summary>
        [FieldSize(21)]
        public byte[] Reserved;
    }
}
