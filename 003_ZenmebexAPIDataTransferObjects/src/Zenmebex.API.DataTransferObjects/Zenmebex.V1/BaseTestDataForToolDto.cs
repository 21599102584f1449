/*
 * Test results for one tool, identified by serial number: success and failed flags, test date, the
 * entries, an entry count and an average entry.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
	public class BaseTestDataForToolDto
	{
		public string ToolSerialNumber { get; set; }
		public bool IsSuccess { get; set; }
		public bool IsFailed { get; set; }
		public DateTime TestDate { get; set; }

		public IEnumerable<TestEntryDto> TestEntries { get; set; }
		public int TestEntriesCount { get; set; }
		public TestEntryDto Average { get; set; }
	}
}
