/*
 * Holds one test measurement. Each of the five readings is a nullable float that may be absent
 * independently of the others.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class TestEntryDto
    {
        public float? Temperature { get; set; }

        public float? Pressure { get; set; }

        public float? Current { get; set; }

        public float? ClosingTime { get; set; }

        public float? CurrentConsumption { get; set; }
    }
}
