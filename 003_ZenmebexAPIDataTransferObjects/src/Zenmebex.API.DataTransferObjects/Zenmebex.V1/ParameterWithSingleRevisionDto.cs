/*
 * A parameter set that carries exactly one revision with its number, together with its name, note
 * and tool generation.
 */
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ParameterWithSingleRevisionDto
    {
        public string ParameterName { get; set; }

        public string Note { get; set; }

        public ToolGeneration Generation { get; set; }

        public ParameterRevisionWithRevisionNumberDto ParameterRevision { get; set; }
    }
}
