/*
 * A group heading with an integer sort number, which reads zero when unset.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDataGroupDto
    {
        public string GroupTitle { get; set; }

        public int SortNumber { get; set; }
    }
}
