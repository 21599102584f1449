/*
 * Project base data extended with its full steps and a company name.
 */
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class FullProjectDto : BaseProjectDto
    {
        public List<FullProjectStepDto> ProjectSteps { get; set; }
        public string CompanyName { get; set; }
    }
}
