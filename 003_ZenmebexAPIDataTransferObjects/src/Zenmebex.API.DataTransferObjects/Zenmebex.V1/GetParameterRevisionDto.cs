/*
 * A parameter revision that redeclares its revision number as an override with its own
 * auto-property storage.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class GetParameterRevisionDto : ParameterRevisionWithRevisionNumberDto
    {
        public override int RevisionNumber { get; set; }
    }
}
