/*
 * Tool data extended with an article list and nested groups, each group holding its data objects.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullToolDataDto : ToolDataDto
    {
        public List<string> ArticleList { get; set; }

        public List<FullToolDataGroupDto> ToolDataGroups { get; set; }
    }
}
