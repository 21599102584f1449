/*
 * Names the user and tool of a project step, with start and end dates that may each be null.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ProjectStepDto
    {
        public string UserName { get; set; }

        public string ToolCategory { get; set; }

        public string ToolSerialNumber { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
