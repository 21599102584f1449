/*
 * Holds the tool definition fields shared with ToolDefinitionNextSerialDto: EAN codes, names and
 * numbers with their parent entries, material and labeling strings, a ToolType value, an optional
 * quantity, and a firmware lookup keyed by hardware revision. Every string and the dictionary
 * start as null.
 */
using System.Collections.Generic;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ToolDefinitionBaseDto
    {
        public string EanZenmebex { get; set; }

        public string EanCustomer { get; set; }

        public string FfeName { get; set; }

        public string FfeNameParent { get; set; }

        public string FfeNumber { get; set; }

        public string FfeNumberParent { get; set; }

        public string CustomerMaterialDescription { get; set; }

        public string MaterialNumber { get; set; }

        public string ParameterSet { get; set; }

        public string RatingPlate { get; set; }

        public string SerialLabel { get; set; }

        public string SalesUnit { get; set; }

        public string VfeName { get; set; }

        public string VfeNumber { get; set; }

        /// <summary>
        /// An enum-typed value, so it reads as the enum's zero value when never assigned.
        /// </summary>
        public ToolType ToolType { get; set; }

        /// <summary>
        /// Decimal and nullable, so both fractional quantities and an absent quantity can be
        /// represented.
        /// </summary>
        public decimal? Quantity { get; set; }

        /// <summary>
        ///     Maps the newest firmware version for a specific hardware revision
        ///     --> Key: Hardware Revision Version
        ///     Value: Latest Firmware Version for the Hardware Version
        /// </summary>
        public Dictionary<int, string> LatestFirmwareVersionForHardwareRevision { get; set; }
    }
}
