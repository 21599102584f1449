using IPress.Models;
using Zenmebex.Logging;
using Xamarin.Forms;

namespace IPress.Services
{
    /// <summary>
    /// Stores the settings in one binary file named by App.SETTINGS_FILE_NAME.
    /// </summary>
    public class SettingsService
    {
        #region FIELDS
        private IFileHandling _fileHandler;
        #endregion
        #region CTOR
        /// <summary>
        /// Ctor 
        /// </summary>
        public SettingsService()
        {
            // IFileHandling must be registered with DependencyService before this service is
            // constructed.
            _fileHandler = DependencyService.Get<IFileHandling>();
        }
        #endregion
        #region PUBLIC

        /// <summary>
        /// Initialize service
        /// </summary>
        public void Init()
        {
            // Check if it exists
            if (_fileHandler.FileExists(App.SETTINGS_FILE_NAME))
            {
                // Try to deserialize message
                try
                {
                    // Do not use means and set intern
                    Settings.Deserialize(_fileHandler.ReadBinaryFile(App.SETTINGS_FILE_NAME));
                }
                catch (System.Exception ex_descr)
                {
                    // A file that cannot be read is replaced with defaults, so any stored settings
                    // are lost. Init always leaves a readable file for GetSettings.
                    Logger.WriteToLog("Error while reading settings file from storage! Overwriting!", LogLevel.Debug);
                    Logger.WriteToLog(ex_descr, LogLevel.Error);
                    // Create default new
                    SaveSettings(new Settings());
                }
            }
            else // File does not exist. Create it
            {
                // Create default new
                SaveSettings(new Settings());
            }
        }

        /// <summary>
        /// Returns settings
        /// </summary>
        /// <returns></returns>
        public Settings GetSettings()
        {
            // Reads and deserializes the file on every call and returns a fresh object. Changes
            // persist only through SaveSettings.
            return Settings.Deserialize(_fileHandler.ReadBinaryFile(App.SETTINGS_FILE_NAME));
        }
        /// <summary>
        /// Saves settings
        /// </summary>
        public void SaveSettings(Settings settings)
        {
            System.Console.WriteLine("Config brand " + settings.BrandName);
            // Serialize message
            var settingsData = settings.Serialize();
            // Save it
            _fileHandler.WriteBinaryFile(App.SETTINGS_FILE_NAME, settingsData);
        }

        #endregion
    }
}
