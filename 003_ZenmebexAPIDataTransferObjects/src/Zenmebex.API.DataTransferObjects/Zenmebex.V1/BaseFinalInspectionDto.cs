/*
 * Result of a final inspection: force, date, notes, pump housing batch, the valid operations and
 * one operation for each error or closing check. FinalInspectionWithSerialNumberDto only adds the
 * tool serial number.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseFinalInspectionDto
    {
		public decimal? Force { get; set; }
		public DateTime InspectionDate { get; set; }
		public string Notes { get; set; }
		public string BatchPumpHousing { get; set; }

		public List<BaseToolOperationDto> ValidOperations { get; set; }
		public BaseToolOperationDto ErrorRunningMotorOperation { get; set; }
		public BaseToolOperationDto ErrorNotRunningMotorOperation { get; set; }
		public BaseToolOperationDto ClosingDurationEmptyOperation { get; set; }
	}

	public class FinalInspectionWithSerialNumberDto : BaseFinalInspectionDto
	{
		public string ToolSerialNumber { get; set; }
	}
}
