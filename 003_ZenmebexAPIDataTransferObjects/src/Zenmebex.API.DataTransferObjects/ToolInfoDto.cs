/*
 * Summary view of one tool. Unlike SingleToolInfoDto, it carries firmware and parameter revision
 * as nullable ids instead of a version string, and only its last operation instead of the full
 * list.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects
{
    public class ToolInfoDto
    {
        public ToolInfoDto()
        {
            // Only Users is created here, so LastOperation stays null when the tool has no
            // operation assigned.
            Users = new Dictionary<int, string>();
        }

		public int ToolId { get; set; }
		public string ToolSerialNumber { get; set; }
		public string ToolCategoryName { get; set; }
		public DateTime ManufacturingDate { get; set; }
		public string ToolNote { get; set; }
		public int ToolCategoryId { get; set; }
		public bool? ActivationRequest { get; set; }
		public DateTime? LastActivationRequest { get; set; }
		public bool? AutoTrackingRequest { get; set; }
		public DateTime? LastAutoTrackingRequest { get; set; }
		public string OemSerialNumber { get; set; }
		public string OemToolName { get; set; }
		public int? ParameterRevisionId { get; set; }
		public int? FirmwareId  { get; set; }
		public int AutoTrackingPeriod { get; set; }
		public bool? ActivationState { get; set; }
		public string ParameterSapName { get; set; }
		public int ParameterRevisionNumber { get; set; }
		public ToolOperationInfoDto LastOperation { get; set; }
		public Dictionary<int, string> Users { get; set; }
	}
}
