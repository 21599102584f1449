/*
 * A parameter with its SAP name, description and revisions.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects
{
    public class ParameterDto
    {
        public ParameterDto()
        {
            // Starts as an empty list, so callers can add revisions without a null check.
            ParameterRevision = new List<ParameterRevisionDto>();
        }
        public int ParameterId { get; set; }
        public string ParameterSapName { get; set; }
        public string Description { get; set; }
        public ICollection<ParameterRevisionDto> ParameterRevision { get; set; }
    }
}
