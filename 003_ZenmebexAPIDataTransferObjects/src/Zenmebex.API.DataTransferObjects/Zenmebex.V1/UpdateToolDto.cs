using System;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class UpdateToolDto
    {
        //-------------------- Configuration
        public string ParameterName { get; set; }

        /// <summary>
        ///     Revisionnumber for updated parametrierung
        /// </summary>
        public int? ParameterRevisionNumber { get; set; }

        /// <summary>
        ///     A Note about the tool
        /// </summary>
        public string ToolNote { get; set; }

        /// <summary>
        ///     If the Tool should be activated by the mobile unit
        /// </summary>
        public bool? ActivationRequest { get; set; }

        /// <summary>
        ///     The last date of activation request
        /// </summary>
        public DateTime? LastActivationRequest { get; set; }

        public bool? AutoTrackingRequest { get; set; }

        public DateTime? LastAutoTrackingRequest { get; set; }

        /// <summary>
        ///     If the tool should be updated to a different firmware version
        /// </summary>
        public int? FirmwareId { get; set; }

        /// <summary>
        ///     Version number ot the firmware
        /// </summary>
        public string FirmwareVersion { get; set; }

        public int? AssemblyOrderNumber { get; set; }

        public int? KittingOrderNumber { get; set; }
        public ProductionStatus ProductionStatus { get; set; }
        public int? ReworkOrderNumber { get; set; }
    }
}
