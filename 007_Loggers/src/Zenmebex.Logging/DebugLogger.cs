/*
 * Writes log entries to the debug output and drops any entry less severe than the level set at
 * registration. Init adds a single instance to the shared Logger list, and Logger.WriteToLog then
 * calls its Add overloads. An exception becomes one entry per inner exception, and Error or
 * Critical entries also carry the caller's member, file and line.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Zenmebex.Logging
{
    public class DebugLogger : Logger
    {
        private LogLevel maxLogLevel;

        private DebugLogger(LogLevel logLevel)
        {
            this.maxLogLevel = logLevel;
        }

        public static void Init(LogLevel logLevel)
        {
            // A second Init call is ignored, so the level passed the first time stays in effect.
            if (!Logger.GetLoggers().Any(l => l is DebugLogger))
            {
                Logger.Register(new DebugLogger(logLevel));
            }
        }


        protected override void Add(string message, LogLevel logLevel = LogLevel.Information, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Lower values are more severe: with a maximum of Warning (3), Information (4) is
            // dropped and Error (2) is written.
            if (logLevel > this.maxLogLevel)
                return;

            string logMessage = FormatMessage(message, logLevel);

            if (logLevel <= LogLevel.Error)
                logMessage += Environment.NewLine + FormatMemberNames(memberName, sourceFilePath, sourceLineNumber);

            Debug.WriteLine(logMessage);
        }

        protected override void Add(Exception ex, LogLevel logLevel = LogLevel.Error, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (logLevel > this.maxLogLevel)
                return;

            // The recursive call below walks the whole inner-exception chain, writing each message
            // at the same level and caller location.
            Add(ex.Message, logLevel, memberName, sourceFilePath, sourceLineNumber);

            if (ex.InnerException != null)
            {
                Add(ex.InnerException, logLevel, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        private string FormatMessage(string logMessage, LogLevel logLevel)
        {
            return Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " | " + logLevel.ToString() + Environment.NewLine + logMessage;
        }

        private string FormatMemberNames(string memberName, string sourceFilePath, int sourceLineNumber)
        {
            return string.Format("{0} - {1} (line: {2})", memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
