namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class GetParameterRevisionDto : ParameterRevisionWithRevisionNumberDto
    {
        public int RevisionNumber { get; set; }
    }
}
