using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.ExceptionHandler))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// Writes the app's unhandled exceptions (the app domain's and the unobserved tasks') to the log file.
    /// </summary>
    public class ExceptionHandler : IPress.ExceptionHandler
    {
        /// <summary>
        /// Both routes go through ExceptionToFile. The app domain's event comes just before the
        /// process ends; the task event comes when a faulted task nobody observed is collected.
        /// </summary>
        protected override void RegisterInternal()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => ExceptionToFile(sender, (Exception)e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, e) => ExceptionToFile(sender, e.Exception);
        }
    }
}
