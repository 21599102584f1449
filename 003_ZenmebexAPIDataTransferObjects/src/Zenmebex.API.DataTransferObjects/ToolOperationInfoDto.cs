/*
 * One recorded tool operation: counter, date, optional sensor readings, optional position with
 * precision, result and error counts, a tracking flag, and the user and tool serial it belongs to.
 */
using System;

namespace Zenmebex.API.DataTransferObjects
{
	public class ToolOperationInfoDto
	{
		public int ToolOperationId { get; set; }
		public int ToolTotalCounter { get; set; }
		public DateTime OperationDate { get; set; }
		public int? Temperature { get; set; }
		public long? TotalOperatingTime { get; set; }
		public int? BatteryVoltageMain { get; set; }
		public decimal? Latitude { get; set; }
		public decimal? Longitude { get; set; }
		public int? Precision { get; set; }
		/// <summary>
		/// Unlike the position fields, this is non-nullable, so it reads 0 when unset.
		/// </summary>
		public int GeoDataType { get; set; }
		public int? OperationResult { get; set; }
		public decimal? TotalCurrentConsumption { get; set; }
		public int? ErrorRunningMotorCount { get; set; }
		public int? ErrorNotRunningMotorCount { get; set; }
		public int? ErrorBurstPressureCount { get; set; }
		public bool IsTrackingInfo { get; set; }
		public int? UserId { get; set; }
		public string UserName { get; set; }
		public string ToolSerialNumber { get; set; }
	}
}
