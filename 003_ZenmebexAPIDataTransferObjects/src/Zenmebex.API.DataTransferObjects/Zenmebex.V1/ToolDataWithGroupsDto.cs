/*
 * Extends ToolDataDto, including its length limits, with a list of FullToolDataGroupDto groups.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDataWithGroupsDto : ToolDataDto
    {
        public List<FullToolDataGroupDto> ToolDataGroups { get; set; }
    }
}
