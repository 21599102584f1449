/*
 * Holds a single free-text Comment and nothing else.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class BaseToolOperationExtensionDto
    {
        public string Comment { get; set; }
	}
}
