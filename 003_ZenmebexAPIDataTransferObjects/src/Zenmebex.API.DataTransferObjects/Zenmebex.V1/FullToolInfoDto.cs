/*
 * Read model for one tool in detail: identifiers, manufacturing and firmware data, cellular SIM
 * identifiers, activation and tracking request flags, production status, parameter set, customer
 * article data, order numbers and its operation list.
 */
using System.Collections.Generic;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullToolInfoDto
    {
        public string ToolSerialNumber { get; set; }
    
        public string PcbSerialNumber { get; set; }
    
        public System.DateTime? ManufacturingDate { get; set; }
    
        public string ToolDescription { get; set; }

        public System.DateTime? LastActivationRequest { get; set; }
    
        public string ToolCategoryName { get; set; }
    
        public string Firmware { get; set; }
    
        /// <summary>
        /// Nullable bools give three states: true, false and not set.
        /// </summary>
        public bool? ActivationRequest { get; set; }
    
        public bool? IsDeleted { get; set; }
    
        /// <summary>
        /// The ICCID, IMSI, MSISDN and ESN identifiers are strings, so their digits, including
        /// leading zeros, pass through unchanged.
        /// </summary>
        public string Iccid { get; set; }
    
        public string Imsi { get; set; }
    
        public string Msisdn { get; set; }
    
        public string Esn { get; set; }
    
        public bool? AutoTrackingRequest { get; set; }
    
        public System.DateTime? LastAutoTrackingRequest { get; set; }
    
        /// <summary>
        /// An enum from the Helper namespace that is not nullable, unlike the integer status in
        /// CreateToolDto.
        /// </summary>
        public ProductionStatus ProductionStatus { get; set; }
    
        public string SapMaterialNumberName { get; set; }
    
        public string ParameterName { get; set; }

        public int? ParameterRevisionNumber { get; set; }

        public string CustomerArticleNumber { get; set; }

        public string CustomerArticleName { get; set; }

        public bool? IsCustomerTool { get; set; }

        public string CustomerToolNumber { get; set; }

        public string CustomerToolName { get; set; }
    
        public int? AssemblyOrderNumber { get; set; }
    
        public int? KittingOrderNumber { get; set; }
    
        public int? ReworkOrderNumber { get; set; }
        public List<ToolOperationInfoDto> ToolOperations { get; set; }
    }
}
