using System;
using System.Transactions;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
	public class BaseToolOperationDto
	{
		public int ToolTotalCounter { get; set; }
		public DateTime OperationDate { get; set; }
		public int? Temperature { get; set; }
		/// <summary>
		/// Nullable readings keep an unreported value apart from zero.
		/// </summary>
		public decimal? Pressure { get; set; }
		public long? TotalOperatingTime { get; set; }
		public int? BatteryVoltageMain { get; set; }

		/// <summary>
		/// Latitude in Degree
		/// </summary>
		public decimal? Latitude { get; set; }
		/// <summary>
		/// Longitude in Degree
		/// </summary>
		public decimal? Longitude { get; set; }
		public int? Precision { get; set; }	//radius in m which represents the valid data


		/// <summary>
		/// Both reference ids are optional and may be null.
		/// </summary>
		public int? OperationStopId { get; set; }
		public int? OperationInfoId { get; set; }
		public decimal? TotalCurrentConsumption { get; set; }
		public int? ErrorRunningMotorCount { get; set; }
		public int? ErrorNotRunningMotorCount { get; set; }
		public int? ErrorBurstPressureCount { get; set; }
	}
}
