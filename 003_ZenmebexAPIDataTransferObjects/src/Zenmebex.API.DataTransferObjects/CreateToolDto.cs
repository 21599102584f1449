/*
 * Carries the fields needed to create a tool. Only the three strings marked [Required] are checked
 * by data-annotation validation; the rest are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects
{
    public class CreateToolDto
    {
        [Required]
        public string ToolSerialNumber { get; set; }
        [Required]
        public string ToolCategoryName { get; set; }
        [Required]
        public string OemSerialNumber { get; set; }
        /// <summary>
        /// Non-nullable and not [Required], so an omitted date binds as DateTime.MinValue instead
        /// of failing validation.
        /// </summary>
        public DateTime ManufacturingDate { get; set; }
        public string ToolNote { get; set; }
        /// <summary>
        /// Nullable bools let an absent value be told apart from false.
        /// </summary>
        public bool? ActivationRequest { get; set; }
        public DateTime? LastActivationRequest { get; set; }
        public bool? AutoTrackingRequest { get; set; }
        public DateTime? LastAutoTrackingRequest { get; set; }
        public int? FirmwareId { get; set; }
        public int? AutoTrackingPeriod { get; set; }
        public bool? ActivationState { get; set; }
    }
}
