/*
 * Severity levels, where a smaller number is more severe and Critical is 1.
 */
namespace Zenmebex.Logging
{
    public enum LogLevel
    {
        Critical = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Debug = 5
    }
}
