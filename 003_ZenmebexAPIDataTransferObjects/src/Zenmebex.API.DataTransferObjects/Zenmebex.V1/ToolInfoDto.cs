/*
 * Summarizes one tool: identity and category, manufacturing and note fields, activation and
 * auto-tracking requests with their last dates, firmware and parameter revision, the last
 * operation, mobile identifiers, order numbers, production status and pallets.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolInfoDto
    {
        /// <summary>
        /// Starts Pallets as an empty list, so a new instance can take pallets without a null
        /// check. The list is null only if a caller assigns null.
        /// </summary>
        public ToolInfoDto()
        {
            Pallets = new List<PalletDto>();
        }

        public int ToolId { get; set; }

        public string ToolSerialNumber { get; set; }

        public string ToolCategoryName { get; set; }

        public DateTime? ManufacturingDate { get; set; }

        public string ToolNote { get; set; }

        public bool? ActivationRequest { get; set; }

        public DateTime? LastActivationRequest { get; set; }

        public bool? AutoTrackingRequest { get; set; }

        public DateTime? LastAutoTrackingRequest { get; set; }

        public string OemSerialNumber { get; set; }

        public string OemToolName { get; set; }

        public int? FirmwareId { get; set; }

        /// <summary>
        /// AutoTrackingPeriod and ParameterRevisionNumber are non-nullable ints, so they read zero
        /// when never assigned, unlike the nullable request fields.
        /// </summary>
        public int AutoTrackingPeriod { get; set; }

        public bool? ActivationState { get; set; }

        public string ParameterName { get; set; }

        public int ParameterRevisionNumber { get; set; }

        public ToolOperationInfoDto LastOperation { get; set; }

        public string Iccid { get; set; }

        public string Imsi { get; set; }

        public string Msisdn { get; set; }

        public string Esn { get; set; }

        public int? AssemblyOrderNumber { get; set; }

        public int? KittingOrderNumber { get; set; }

        /// <summary>
        /// Held here as a nullable int, whereas UpdateToolDto uses the ProductionStatus type.
        /// </summary>
        public int? ProductionStatus { get; set; }

        public List<PalletDto> Pallets { get; set; }
    }
}
