/*
 * MaxLength validation attributes limit the title and type to 256 characters and the description
 * to 2048, wherever validation runs.
 */
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDataDto
    {
        [MaxLength(256)] public string Title { get; set; }

        [MaxLength(256)] public string Type { get; set; }

        [MaxLength(2048)] public string Description { get; set; }
    }
}
