/*
 * Holds one 80-byte statistics block, used three times in CounterData. Every value is kept as raw
 * bytes, and each Sum field sits beside a SumPow2 field and the Samples count, so a mean and a
 * variance can be derived from them.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct CounterStatistic
    {
        [FieldSize(4)]
        public byte[] Crimpcount;

        [FieldSize(4)]
        public byte[] Samples;

        [FieldSize(8)]
        public byte[] Energy;

        [FieldSize(2)]
        public byte[] ErrorRunningMotorCount;
        [FieldSize(2)]
        public byte[] ErrorNotRunningMotorCount;
        [FieldSize(2)]
        public byte[] ErrorBurstPressureCount;

        [FieldSize(2)]
        public byte[] CurrentMin;
        [FieldSize(2)]
        public byte[] CurrentMax;
        [FieldSize(4)]
        public byte[] CurrentSum;
        [FieldSize(8)]
        public byte[] CurrentSumPow2;

        [FieldSize(4)]
        public byte[] PressureMin;
        [FieldSize(4)]
        public byte[] PressureMax;

        [FieldSize(4)]
        public byte[] PressureSum;
        [FieldSize(8)]
        public byte[] PressureSumPow2;

        /// <summary>
        /// The 22 reserved bytes round the declared fields from 58 to 80 bytes.
        /// </summary>
        [FieldSize(22)]
        public byte[] Reserved;
    }
}
