/*
 * One timeout entry. ProfileParameterizationDto reads TimeoutValue by list index, not by
 * TimeoutPosition.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class TimeoutDto
    {
        public int TimeoutValue { get; set; }

        public int TimeoutPosition { get; set; }

        public string TimeoutType { get; set; }
    }
}
