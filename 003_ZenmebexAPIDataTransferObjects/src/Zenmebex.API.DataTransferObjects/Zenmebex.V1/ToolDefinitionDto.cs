/*
 * Pairs a tool category and parameter name with a list of instruction data, each item carrying its
 * groups.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDefinitionDto
    {
        public string ToolCategoryName { get; set; }
        public string ParameterName { get; set; }
        public List<ToolDataWithGroupsDto> ToolInstructionsData { get; set; }
    }
}
