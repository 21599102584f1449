/*
 * A project step with its operation records, start and optional end tool counters, and an optional
 * last service date.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullProjectStepDto : ProjectStepDto
    {
        public List<ToolOperationDataDto> Operations { get; set; }
        public int StartToolCounter { get; set; }
        public int? EndToolCounter { get; set; }
        public DateTime? LastServiceDate { get; set; }
    }
}
