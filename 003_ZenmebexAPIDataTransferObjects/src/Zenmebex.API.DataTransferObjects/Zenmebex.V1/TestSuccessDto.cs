/*
 * Carries a single pass or fail result, which reads false when unset.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class TestSuccessDto
    {
        public bool TestSuccessful { get; set; }
    }
}
