/*
 * Project state codes; Open is 0 and so the default value.
 */
namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper
{
    public enum ProjectState : int
    {
        Open = 0,
        Paused = 1,
        Closed = 2
    }
}
