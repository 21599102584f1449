/*
 * Codes start at 4, so the default value 0 matches no member.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    public enum ToolGeneration : int
    {
        Smart = 4,
        Akkupumpe = 5,
        AkkupumpeV2 = 6,
        EK50ML = 7,
        Mini108 = 8,
        NextGeneration2016 = 9
    }
}
