/*
 * Shows the connected tool's user profiles and lets the user switch the active one. When the view
 * appears without a connection, it requests one the first time; if a later appearance is still
 * unconnected, it navigates back. When connected, it reads the tool info and the profile list in
 * the background. The switch command sends the chosen profile to the tool and then records it as
 * the current profile. A failed switch is logged and shown in a dialog, and a failed load also
 * leaves the page.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using Zenmebex.Logging;
using System;
using System.Collections.Generic;
using Zenmebex.Communication.BluetoothLE;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using IPress.Resources;
using IPress.Services;

namespace IPress.ViewModels
{
    public class ToolSettingsViewModel : ToolInfoViewModelBase
    {
        #region Fields

        /// <summary>
        /// Stays null until LoadDataAsync has read the profiles from the tool.
        /// </summary>
        private IEnumerable<ZenmebexToolProfile> _userProfiles;
        private readonly ICommand _switchProfileCommand;

        #endregion Fields

        #region Properties

        public IEnumerable<ZenmebexToolProfile> UserProfiles { get => _userProfiles; private set => Set(ref _userProfiles, value); }

        public ICommand SwitchProfileCommand { get => _switchProfileCommand; }

        #endregion Properties

        public ToolSettingsViewModel(ToolCommunicationService toolService)
            : base(toolService)
        {
            // The command parameter must be a ZenmebexToolProfile, since SwitchProfile casts it
            // directly.
            _switchProfileCommand = new Command((p) => SwitchProfile(p));
        }

        /// <summary>
        /// Once true, it stays true for this instance, so a second unconnected appearance goes back
        /// instead of requesting a connection again.
        /// </summary>
        private bool _isOnAppearingAlreadyDone;

        public override void OnAppearing()
        {
            if (ToolService.IsConnected == false)
            {
                if (_isOnAppearingAlreadyDone == false)
                {
                    _isOnAppearingAlreadyDone = true;
                    ToolService.RequestConnection();
                }
                else
                {
                    GoBack();
                }

                return;
            }

            base.OnAppearing();

            // The load is not awaited; its task is passed to LogException, and OnAppearing returns
            // at once.
            Task.Run(LoadDataAsync).LogException();
        }

        private async void SwitchProfile(object parameter)
        {
            // The cast runs before the try block, so a parameter of another type is not handled by
            // the catch below.
            var profileToSwitchTo = (ZenmebexToolProfile)parameter;

            IsLoading = true;
            try
            {
                await ToolService.ConnectedTool.SetProfile(profileToSwitchTo);

                // The current profile is updated only after the tool has accepted the new profile.
                CurrentUserProfile = profileToSwitchTo;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(Resources.Resources.FailedToWriteTooldata, sourceFilePath: GetType().FullName);
                Logger.WriteToLog(ex, sourceFilePath: GetType().FullName);
                App.ShowDialog(DialogType.Error, Resources.Resources.FailedToWriteTooldata);
            }
            // The catch does not rethrow, so the busy flag is cleared after both success and
            // failure.
            IsLoading = false;
        }

        private async Task LoadDataAsync()
        {
            IsLoadingInBackground = true;

            try
            {
                // The tool info is read before the profiles, and its result is not used here.
                await ToolService.ConnectedTool.GetToolInfoAsync();

                var profiles = await ToolService.ConnectedTool.GetUserProfilesAsync();
                UserProfiles = profiles.Profiles;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(Resources.Resources.FailedToReadDeviceData, sourceFilePath: GetType().FullName);
                Logger.WriteToLog(ex, sourceFilePath: GetType().FullName);
                App.ShowDialog(DialogType.Error, Resources.Resources.FailedToReadDeviceData);
                // After a failed read the page is left, and the background flag below is still
                // reset.
                GoBack();
            }

            IsLoadingInBackground = false;
        }
    }
}
