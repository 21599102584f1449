/*
 * Logs an exception through Logger.WriteToLog at Error level unless another level is given, along
 * with the caller's member, file and line taken from the call site.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenmebex.Logging
{
    public static class ExceptionExtensions
    {
        public static void WriteToLog(this Exception ex, LogLevel logLevel = LogLevel.Error, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger.WriteToLog(ex, logLevel, memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
