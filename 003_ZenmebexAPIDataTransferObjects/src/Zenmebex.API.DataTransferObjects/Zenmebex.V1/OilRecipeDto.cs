/*
 * Oil recipe values: four filling amounts and two servo target positions, all single-precision
 * floats.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class OilRecipeDto
    {
        public float Filling1 { get; set; }
        public float Filling2 { get; set; }
        public float Filling3 { get; set; }
        public float Filling4 { get; set; }
        public float TargetPositionServo1 { get; set; }
        public float TargetPositionServo2 { get; set; }
    }
}
