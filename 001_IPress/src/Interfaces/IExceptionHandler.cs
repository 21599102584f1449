using System;

namespace IPress
{
    public abstract partial class ExceptionHandler : IExceptionHandler
    {
        private IFileHandling fileHandler;

		protected abstract void RegisterInternal();

		protected ExceptionHandler()
        {            
        }

        public void Register(IFileHandling fileHandler)
        {
            this.fileHandler = fileHandler;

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
			fileHandler.WriteFile(LogFile, $"{DateTime.Now} {sender.ToString()} {error.ToString()}");
		}
	}
}
