/*
 * Tool kind codes; NotSet is 0 and so the default value.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    public enum ToolType : int
    {
        NotSet = 0,
        Crimper = 1,
        Cutter = 2,
        Puncher = 3
    }
}
