/*
 * Process kind codes; None is 0 and so the default value.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    public enum ProcessType : int
    {
        None = 0,
        AssemblyOrderNumber = 1,
        KittingOrderNumber = 2,
        ReworkOrderNumber = 3
    }
}
