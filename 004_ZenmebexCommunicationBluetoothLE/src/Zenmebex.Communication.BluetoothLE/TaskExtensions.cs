/*
 * Adds two task helpers. AddTimeout cancels a TaskCompletionSource after a delay in milliseconds.
 * LogException writes a faulted task's exception to the log.
 */
using Zenmebex.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmebex.Communication.BluetoothLE
{
    public static class TaskExtensions
    {
        /// <summary>
        /// The caller owns the returned source. Disposing it before the delay ends stops the timer,
        /// so nothing is logged or cancelled.
        /// </summary>
        public static CancellationTokenSource AddTimeout<T>(this TaskCompletionSource<T> taskCompletionSource, int timeout)
        {
            var cancellationTokenSource = new CancellationTokenSource(timeout);
            cancellationTokenSource.Token.Register(() =>
            {
                Logger.WriteToLog("Task was cancelled", LogLevel.Error);
                // TrySetCanceled does nothing if a result was already set, but the error line
                // above is still logged.
                taskCompletionSource.TrySetCanceled();
            }, useSynchronizationContext: false);

            return cancellationTokenSource;
        }

        public static void LogException(this Task task)
        {
            // OnlyOnFaulted means t.Exception is never null when this runs.
            task.ContinueWith(t => { Logger.WriteToLog(t.Exception.ToString()); }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
