/*
 * Stages spaced by tens, so numeric order follows Created through Shipped.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    public enum ProductionStatus : int
    {
        Null = 0,
        Created = 10,
        Programmed = 20,
        Tested = 30,
        Kitted = 40,
        Shipped = 50
    }
}
