/*
 * Defines access to an exception log and a base class that writes exceptions to one fixed file
 * through an injected file handler. Register must run first, since every other member uses the
 * stored handler.
 */
using System;

namespace IPress
{
    public interface IExceptionHandler
    {
        void Register(IFileHandling fileHandler);

        string GetLogFile();

        void DeleteLogFile();
    }

    public abstract partial class ExceptionHandler : IExceptionHandler
    {
        private const string LogFile = "exceptions.log";

        private IFileHandling fileHandler;

		protected abstract void RegisterInternal();

		protected ExceptionHandler()
        {            
        }

        public void Register(IFileHandling fileHandler)
        {
            this.fileHandler = fileHandler;

            // The handler is stored before hooks are installed, so exceptions caught straight away
            // can be written.
            RegisterInternal();
        }

		public string GetLogFile()
        {
            return fileHandler.ReadFile(LogFile);
		}

        public void DeleteLogFile()
        {
            fileHandler.DeleteFile(LogFile);
        }

		protected void ExceptionToFile(object sender, Exception error)
		{
			// Each entry holds local time, the sender's text and the full exception text.
			fileHandler.WriteFile(LogFile, $"{DateTime.Now} {sender.ToString()} {error.ToString()}");
		}
	}
}
