/*
 * One processing entry: the tool infos, an employee string and the processing date.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseProcessInfoDto
    {
        public FullToolInfoDto ToolInfos { get; set; }
        public string Employee { get; set; }
        public DateTime ProcessingDate { get; set; }
	}
}
