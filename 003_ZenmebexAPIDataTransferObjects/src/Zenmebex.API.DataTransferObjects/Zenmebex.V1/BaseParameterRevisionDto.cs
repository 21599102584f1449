/*
 * Parameter revision with a name and note.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseParameterRevisionDto
    {
		public string ParameterRevisionName { get; set; }
		public string Note { get; set; }
		/// <summary>
		/// The firmware and hardware limits are optional bytes, so each version part can be at most
		/// 255.
		/// </summary>
		public byte? MinimumReqiuredFirmwareVersionMajor { get; set; }
		public byte? MinimumReqiuredFirmwareVersionMinor { get; set; }
		public byte? MinimumReqiuredFirmwareVersionBuild { get; set; }
		public byte? MinimumReqiuredHardwareRevision { get; set; }
		public byte? MaximumReqiuredFirmwareVersionMajor { get; set; }
		public byte? MaximumReqiuredFirmwareVersionMinor { get; set; }
		public byte? MaximumReqiuredFirmwareVersionBuild { get; set; }
		public byte? MaximumReqiuredHardwareRevision { get; set; }
		/// <summary>
		/// Typed as object, so its shape depends on whatever value is assigned or deserialized.
		/// </summary>
		public object ParameterData { get; set; }
		public decimal? AdjustmentPressure { get; set; }
		public decimal? Tolerance { get; set; }
    }
}
