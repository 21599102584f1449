/*
 * One numbered revision of a parameter, with the hardware and firmware version ranges it applies
 * to, a general parameterization and its tool profiles.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects
{
	public class ParameterRevisionDto
	{
		public ParameterRevisionDto()
		{
			// Starts as an empty list, so ToolProfiles is not null unless reassigned.
			ToolProfiles = new List<ToolProfileDto>();
		}
		public int ParameterRevisionId { get; set; }
		public string ParameterName { get; set; }
		public short RevisionNumber { get; set; }
		public int MinHardwareRevision { get; set; }
		public int MaxHardwareRevision { get; set; }
		public int ParameterId { get; set; }
		public int MinFirmwareVersionMajor { get; set; }
		public int MinFirmwareVersionMinor { get; set; }
		public int MinFirmwareVersionBuild { get; set; }
		/// <summary>
		/// Unlike the minimum parts, the maximum firmware parts are nullable and may be left unset.
		/// </summary>
		public int? MaxFirmwareVersionMajor { get; set; }
		public int? MaxFirmwareVersionMinor { get; set; }
		public int? MaxFirmwareVersionBuild { get; set; }
		public GeneralParameterizationDto GeneralParameterization { get; set; }
		public ICollection<ToolProfileDto> ToolProfiles { get; set; }
	}
}
