/*
 * Request body that replaces a tool's data. The date, firmware id and revision number are
 * nullable, so [Required] rejects them when they are omitted instead of binding a default 0 or
 * MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects
{
    public class ToolInfoPutDto
    {
		[Required]
		public string ToolSerialNumber { get; set; }
		[Required]
		public string ToolCategoryName { get; set; }
		[Required]
		public DateTime? ManufacturingDate { get; set; }
		public string ToolNote { get; set; }
		public string OemSerialNumber { get; set; }
		[Required]
		public int? FirmwareId { get; set; }
		[Required]
		public string ParameterSapName { get; set; }
		[Required]
		public int? ParameterRevisionNumber { get; set; }
    }
}
