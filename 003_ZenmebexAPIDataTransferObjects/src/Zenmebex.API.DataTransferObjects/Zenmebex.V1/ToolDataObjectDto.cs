/*
 * One tool data item with optional media. SortOrder is nullable, unlike
 * ToolDataGroupDto.SortNumber.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDataObjectDto
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public MediaDto Media { get; set; }

        public int? SortOrder { get; set; }
    }
}
