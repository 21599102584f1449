/*
 * A base for view models that show data from the connected tool: its type, battery level and
 * current user profile, all bindable through Set. OnAppearing shows a not-connected text when no
 * tool is connected; otherwise it reads the data on a worker thread. The private overload reads in
 * order, first the tool info and then the user profiles. The wrapper turns any failure into log
 * entries, an error dialog and a step back.
 */
using IPress.Helpers;
using IPress.Services;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IPress.ViewModels
{
    public abstract class ToolInfoViewModelBase : ViewModelBase
    {
        #region Private fields
        private readonly ToolCommunicationService _toolService;
        private string _toolType;
        private ZenmebexToolProfile _currentUserProfile;
        private BatteryLevel _batteryLevel;
        #endregion

        #region Constructor
        public ToolInfoViewModelBase(ToolCommunicationService toolService)
        {
            _toolService = toolService;
        }
        #endregion

        #region Protected properties
        /// <summary>
        /// Gives subclasses the tool service passed to the constructor.
        /// </summary>
        protected ToolCommunicationService ToolService { get => _toolService; }
        #endregion

        #region Public properties
        public string ToolType
        {
            get => _toolType;
            private set => Set(ref _toolType, value);
        }

        public ZenmebexToolProfile CurrentUserProfile
        {
            get => _currentUserProfile;
            protected set => Set(ref _currentUserProfile, value);
        }

        public BatteryLevel BatteryLevel
        {
            get => _batteryLevel;
            private set => Set(ref _batteryLevel, value);
        }
        #endregion

        #region Public overridden methods
        public override void OnAppearing()
        {
            // Without a connection only ToolType changes; the battery level and profile keep their
            // earlier values.
            if (!ToolService.IsConnected)
            {
                ToolType = Resources.Resources.TextNotConnected;
                return;
            }

            Task.Run(() => LoadDataFromDeviceAsync());
        }

        #endregion

        #region Private methods
        private async Task LoadDataFromDeviceAsync(ZenmebexTool tool)
        {
            // Press: Read basic tool info
            var toolInfo = await tool.GetToolInfoAsync();
            ToolType = toolInfo.Type;
            BatteryLevel = toolInfo.BatteryLevel;

            // Press: Read current user profile
            var userProfiles = await tool.GetUserProfilesAsync();
            CurrentUserProfile = userProfiles.Current;
        }

        private async Task LoadDataFromDeviceAsync()
        {
            try
            {
                // IsLoadingInBackground is set before the read and reset in finally, so it covers
                // both success and failure.
                IsLoadingInBackground = true;
                await LoadDataFromDeviceAsync(ToolService.ConnectedTool);
            }
            catch (Exception exception)
            {
                // First logs a warning with the resource text, then the exception itself at error
                // level, and only then informs the user and leaves the page.
                Logger.WriteToLog(Resources.Resources.FailedToReadDeviceData, LogLevel.Warning, nameof(ToolInfoViewModelBase), nameof(LoadDataFromDeviceAsync));
                Logger.WriteToLog(exception, LogLevel.Error, nameof(ToolInfoViewModelBase), nameof(LoadDataFromDeviceAsync));
                App.ShowDialog(DialogType.Error, Resources.Resources.FailedToReadDeviceData);
                GoBack();
            }
            finally
            {
                //hide loading and progress bar no matter what
                IsLoadingInBackground = false;
            }
        }
        #endregion
    }
}
