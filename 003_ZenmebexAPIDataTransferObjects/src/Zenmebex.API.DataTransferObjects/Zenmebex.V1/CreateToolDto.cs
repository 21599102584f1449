/*
 * Request body for a new tool record: order and line numbers, board serial, parameter name and
 * revision, firmware reference and production status as an integer.
 */
using System;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateToolDto
    {
        public int? OrderNumber { get; set; }
    
        public int? AssemblyLine { get; set; }
    
        public string PcbSerialNumber { get; set; }        
            
        public string ParameterName { get; set; }
    
        public int? ParameterRevisionNumber { get; set; }
    
        /// <summary>
        /// Not nullable, so an omitted date arrives as DateTime.MinValue.
        /// </summary>
        public DateTime ManufacturingDate { get; set; }
    
        public string ToolNote { get; set; }
    
        public int? FirmwareId { get; set; }
    
        public int? ProductionStatus { get; set; }
    
        public string FirmwareVersion { get; set; }
    }
}
