/*
 * Extends the tool creation body with an OEM serial number, a category name and a rework order
 * number.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateToolFullDto : CreateToolDto
    {       
        public string OemToolSerialNumber { get; set; }
    
        public string ToolCategory { get; set; }
    
        public int? ReworkOrderNumber { get; set; }
    }
}
