/*
 * Partial-update body for a tool. Every field is nullable and none is [Required], so a caller can
 * send any subset.
 */
namespace Zenmebex.API.DataTransferObjects
{
    public class ToolPatchDto
    {
		public string ToolSerialNumber { get; set; }
		public string ToolCategoryName { get; set; }
		public string ParameterSapName { get; set; }
		public int? RevisionNumber { get; set; }
		public int? FirmwareId { get; set; }
		public string OemToolName { get; set; }
		public string ToolNote { get; set; }
    }
}
