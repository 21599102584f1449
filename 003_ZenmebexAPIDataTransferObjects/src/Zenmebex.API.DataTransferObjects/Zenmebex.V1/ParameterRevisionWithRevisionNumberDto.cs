/*
 * Base parameter revision fields plus a revision number that subclasses may override.
 */
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class ParameterRevisionWithRevisionNumberDto : BaseParameterRevisionDto
    {
        public virtual int RevisionNumber { get; set; }
    }
}
