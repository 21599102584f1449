/*
 * Settings for one tool profile: current borders and fuse, each paired with a sample count,
 * calibration limits and offset, error signal and LED options, timing values, and pressure
 * borders, limits and unit.
 */
namespace Zenmebex.API.DataTransferObjects
{
	public class ProfileParameterizationDto
    {
		public int ProfileParameterizationId { get; set; }
		public bool IsRemoteControl { get; set; }
		public int CurrentBorderLower { get; set; }
		public int CurrentBorderLowerSamples { get; set; }
		public int CurrentBorderUpper { get; set; }
		public int CurrentBorderUpperSamples { get; set; }
		public int CurrentFuse { get; set; }
		public int CurrentFuseSamples { get; set; }
		public int CalibrationMin { get; set; }
		public int CalibrationMax { get; set; }
		public int CalibrationOffset { get; set; }
		/// <summary>
		/// The byte fields can hold only 0 to 255.
		/// </summary>
		public byte ErrorSignalsInOperation { get; set; }
		public byte ErrorSignalsNotInOperation { get; set; }
		public int WhiteLedduration { get; set; }
		public byte WhiteLedconfigurable { get; set; }
		/// <summary>
		/// A nullable byte, so Valid can be unset as well as 0 to 255.
		/// </summary>
		public byte? Valid { get; set; }
		public int PresampleDelay { get; set; }
		public int SleepTime { get; set; }
		/// <summary>
		/// Pressure values are decimals, but their sample counts are shorts, so a count can be at
		/// most 32767.
		/// </summary>
		public decimal PressureBorderLower { get; set; }
		public short PressureBorderLowerSamples { get; set; }
		public decimal PressureBorderUpper { get; set; }
		public short PressureBorderUpperSamples { get; set; }
		public decimal MinPressure { get; set; }
		public bool? MaxPressureConfigurable { get; set; }
		public decimal HoldPressure { get; set; }
		public decimal CustomPressureBorder1 { get; set; }
		public short PressureUnit { get; set; }
		public short PressureHistoryOffset { get; set; }
		public decimal BurstPressure { get; set; }
    }
}
