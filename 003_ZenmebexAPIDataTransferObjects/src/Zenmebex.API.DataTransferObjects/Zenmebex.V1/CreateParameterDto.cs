/*
 * Request body for creating a parameter set: name, note, tool generation and a first revision
 * whose fields come from BaseParameterRevisionDto.
 */
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class CreateParameterDto
    {        
        public string ParameterName { get; set; }
    
        public string ParameterNote { get; set; }
    
        public BaseParameterRevisionDto ParameterRevision { get; set; }
    
        public ToolGeneration Generation { get; set; }
    
    }
}
