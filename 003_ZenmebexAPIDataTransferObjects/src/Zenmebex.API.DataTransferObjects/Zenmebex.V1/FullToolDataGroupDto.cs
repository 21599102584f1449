/*
 * A tool data group extended with the list of its data objects.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullToolDataGroupDto : ToolDataGroupDto
    {
        public List<ToolDataObjectDto> ToolDataObjects { get; set; }
    }
}
