/*
 * Adds two serial number strings to the base tool definition fields.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDefinitionNextSerialDto : ToolDefinitionBaseDto
    {
        public string ZenmebexSerialNumber { get; set; }

        public string OemSerialNumber { get; set; }
    }
}
