/*
 * Keeps one static list of loggers shared by every subclass and fans each WriteToLog call out to
 * the registered loggers in the order they were added. Subclasses join through Register and
 * receive entries through their Add overrides. The caller attributes on WriteToLog capture the
 * call site there, and those values are passed on explicitly so Add records the original caller
 * rather than WriteToLog.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Zenmebex.Logging
{
    public abstract class Logger
    {   
        private static ICollection<Logger> loggers = new List<Logger>();

        public static IEnumerable<Logger> GetLoggers()
        {
            // Returns the list itself rather than a copy.
            return loggers;
        }    

        protected static void Register(Logger logger)
        {
            loggers.Add(logger);
        }

        public static void WriteToLog(string message, LogLevel logLevel = LogLevel.Information, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // If no logger has been registered, nothing is written.
            foreach (var logger in GetLoggers())
            {
                logger.Add(message, logLevel, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        public static void WriteToLog(Exception ex, LogLevel logLevel = LogLevel.Error, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            foreach (var logger in GetLoggers())
            {
                logger.Add(ex, logLevel, memberName, sourceFilePath, sourceLineNumber);
            }
        }

        protected abstract void Add(string message, LogLevel logLevel = LogLevel.Information, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);

        protected abstract void Add(Exception ex, LogLevel logLevel = LogLevel.Error, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0);
    }
}
