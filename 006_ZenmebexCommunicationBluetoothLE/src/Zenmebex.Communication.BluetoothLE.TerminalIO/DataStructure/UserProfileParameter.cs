/*
 * Lays out a 120-byte profile parameter block: ten 4-byte timeouts, pressure borders and limits,
 * current borders and fuse each paired with a sample-count byte, timing and LED settings,
 * calibration values and 22 reserved bytes. It appears both inside UserProfile and directly as the
 * UserProfile member of IPressDataPhysical, so a size change here moves offsets in both.
 */
namespace Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure
{
    public struct UserProfileParameter
    {
        /// <summary>
        /// Timeout_0 through Timeout_9 take the first 40 bytes, four each.
        /// </summary>
        [FieldSize(4)]
        public byte[] Timeout_0;
        [FieldSize(4)]
        public byte[] Timeout_1;
        [FieldSize(4)]
        public byte[] Timeout_2;
        [FieldSize(4)]
        public byte[] Timeout_3;
        [FieldSize(4)]
        public byte[] Timeout_4;
        [FieldSize(4)]
        public byte[] Timeout_5;
        [FieldSize(4)]
        public byte[] Timeout_6;
        [FieldSize(4)]
        public byte[] Timeout_7;
        [FieldSize(4)]
        public byte[] Timeout_8;
        [FieldSize(4)]
        public byte[] Timeout_9;

        /// <summary>
        /// Each border value is followed by its own Samples byte, so a pressure border takes 5
        /// bytes and a current border or the fuse takes 3.
        /// </summary>
        [FieldSize(4)]
        public byte[] PressureBorderLower;
        public byte PressureBorderLowerSamples;

        [FieldSize(4)]
        public byte[] PressureBorderUpper;
        public byte PressureBorderUpperSamples;

        [FieldSize(4)]
        public byte[] MinPressure;

        [FieldSize(4)]
        public byte[] BurstPressure;

        [FieldSize(4)]
        public byte[] HoldPressure;

        [FieldSize(4)]
        public byte[] CustomPressureBorder1;

        [FieldSize(2)]
        public byte[] CurrentBorderLower;
        public byte CurrentBorderLowerSamples;

        [FieldSize(2)]
        public byte[] CurrentBorderUpper;
        public byte CurrentBorderUpperSamples;

        [FieldSize(2)]
        public byte[] CurrentFuse;
        public byte CurrentFuseSamples;

        public byte PressureHistoryOffset;
        public byte ErrorSignalsInOperation;
        public byte ErrorSignalsNotInOperation;

        [FieldSize(2)]
        public byte[] PresampleDelay;

        [FieldSize(4)]
        public byte[] SleepTime;

        public byte WhiteLedConfigurable;
        public byte MaxPressureConfigurable;
        public byte PressureUnit;

        [FieldSize(4)]
        public byte[] WhiteLedDuration;

        [FieldSize(2)]
        public byte[] CalibrationMin;
        [FieldSize(2)]
        public byte[] CalibrationMax;
        [FieldSize(2)]
        public byte[] CalibrationOffset;

        public byte RemoteControl;

        /// <summary>
        /// The 22 reserved bytes bring the declared fields from 98 to 120 bytes.
        /// </summary>
        [FieldSize(22)]
        public byte[] Reserved;

    }
}
