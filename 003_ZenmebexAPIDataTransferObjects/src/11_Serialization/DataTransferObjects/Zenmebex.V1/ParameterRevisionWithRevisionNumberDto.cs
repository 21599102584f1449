using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ParameterRevisionWithRevisionNumberDto : BaseParameterRevisionDto
    {
        public int RevisionNumber { get; set; }
    }
}
