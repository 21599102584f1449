/*
 * Parameter data pairing one general parameterization with a collection of tool profiles.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ParameterDataG2016Dto
    {
        public GeneralParameterizationDto GeneralParameterization { get; set; }
        public ICollection<ToolProfileDto> ToolProfiles { get; set; }
    }
}
