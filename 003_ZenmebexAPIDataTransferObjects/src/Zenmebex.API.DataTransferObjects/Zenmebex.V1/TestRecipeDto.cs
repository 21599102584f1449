/*
 * Holds the parameters for a test run. Every value is non-nullable, so omitted ones default to
 * zero.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class TestRecipeDto
    {
        public float Voltage { get; set; }
        public int NumberOfIterations { get; set; }
        public float ClosingDuration { get; set; }
        public float OpeningDuration { get; set; }
        /// <summary>
        /// Unlike the decimal pressure borders in ProfileParameterizationDto, these are short
        /// integers, so they cannot carry fractional values.
        /// </summary>
        public short PressureBorderLower { get; set; }
        public short PressureBorderUpper { get; set; }
        public short ValvePWMDutyCycle { get; set; }
        public float PauseDuration { get; set; }
        public float TargetClosingDuration { get; set; }
    }
}
