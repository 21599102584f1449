/*
 * Flattens one tool operation record into display values, tagging it with the tool's serial number
 * and its position within a project. Pressure and date are also formatted as text, with "---"
 * shown when a value is absent.
 */
using System;

namespace IPress.Models
{
	public class ProjectOperation
	{
		public ProjectOperation()
		{
		}

		public ProjectOperation(Zenmebex.API.DataTransferObjects.Zenmebex.V1.ToolOperationDataDto operation, string toolSerialNumber, int operationInProjectNumber)
		{
			ToolSerialNumber = toolSerialNumber;
			OperationInProjectNumber = operationInProjectNumber;
			OperationNumber = operation.ToolTotalCounter;
			Pressure = operation.Pressure;
			// A date at or before the Unix epoch, compared in UTC, counts as missing and is stored
			// as null, so OperationDateText shows "---".
			OperationDate = operation.OperationDate.ToUniversalTime() > DateTimeOffset.FromUnixTimeSeconds(0) ? (DateTime?)operation.OperationDate : null;
			OperationResult = operation.OperationResult;
			Comment = operation.ToolOperationComment;
		}

		public int OperationInProjectNumber { get; set; }

		public int OperationNumber { get; set; }

		public double? Pressure { get; set; }

		public string PressureText
		{
			get
			{
				if (!Pressure.HasValue)
				{
					return "---";
				}

				// "f0" rounds to whole units, so 123.6 becomes "124".
				return Pressure.Value.ToString("f0");
			}
		}

		public DateTime? OperationDate { get; set; }

		public string OperationDateText
		{
			get
			{
				if (!OperationDate.HasValue)
				{
					return "---";
				}

				return OperationDate.Value.ToString("dd.MM.yyyy HH:mm");
			}
		}

		public int? OperationResult { get; set; }

		public string Comment { get; set; }

		public string ToolSerialNumber { get; set; }
	}
}
