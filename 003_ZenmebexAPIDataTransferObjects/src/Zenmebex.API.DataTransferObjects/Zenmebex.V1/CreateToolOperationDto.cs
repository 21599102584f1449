/*
 * Request body for one recorded tool operation: the tool serial number and total counter are
 * required, while sensor, position, error-count and energy readings are optional nullable values.
 */
using System.ComponentModel.DataAnnotations;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateToolOperationDto
    {       
        [Required]
        public string ToolSerialNumber { get; set; }

        [Required]
        public int ToolTotalCounter { get; set; }
    
        /// <summary>
        /// Stored as a long rather than a DateTime; this class sets no unit, and an omitted value
        /// becomes 0.
        /// </summary>
        public long OperationDate { get; set; }
    
        public int? Temperature { get; set; }
    
        public decimal? Pressure { get; set; }
    
        public long? TotalOperatingTime { get; set; }
    
        public int? BatteryVoltageMain { get; set; }
    
        public decimal? Latitude { get; set; }
    
        public decimal? Longitude { get; set; }
    
        public int? Precision { get; set; }
    
        public int? OperationStopId { get; set; }
    
        public int? OperationInfoId { get; set; }
    
        public decimal? TotalCurrentConsumption { get; set; }
    
        public int? ErrorRunningMotorCount { get; set; }
    
        public int? ErrorNotRunningMotorCount { get; set; }
    
        public int? ErrorBurstPressureCount { get; set; }
    }
}
