/*
 * Keeps the main page in step with the tool connection. Each time the page appears, it subscribes
 * to the tool service's disconnect event and copies the service's connection state. If a tool is
 * connected, it reads the tool's info and user profiles on a background task while a non-blocking
 * loading indicator shows. A read failure logs the error, tries to disconnect, resets the
 * connection state and shows an error dialog. The disconnect command awaits the service's
 * disconnect behind a blocking indicator, and the other commands pass a newly created view to
 * Navigate.
 */
using IPress.Helpers;
using IPress.Resources;
using IPress.Services;
using IPress.Views;
using Zenmebex.Logging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// Represents the ViewModel of the main-page
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared service whose connection state and connected tool this view model reads; it is
        /// assigned once, in the constructor.
        /// </summary>
        private ToolCommunicationService _toolService;

        private bool _isConnected;
        private string _toolType;

        private readonly ICommand _connectToolCommand;
        private readonly ICommand _disconnectToolCommand;
        private readonly ICommand _showToolSettingsCommand;
        private readonly ICommand _showToolInfoCommand;
        private readonly ICommand _showProjectsCommand;

        /// <summary>
        /// Gets if the app is connected to the pre-selected tool
        /// </summary>
        public bool IsConnected { get => _isConnected; private set => Set(ref _isConnected, value); }

        /// <summary>
        /// Gets the toolType of the connected tool
        /// </summary>
        public string ToolType { get => _toolType; private set => Set(ref _toolType, value); }

        /// <summary>
        /// Gets the command for opening the tool-login view
        /// </summary>
        public ICommand ConnectToolCommand => _connectToolCommand;

        /// <summary>
        /// Gets the command for disconnecting the tool
        /// </summary>
        public ICommand DisconnectToolCommand => _disconnectToolCommand;

        /// <summary>
        /// Gets the command for opening the tool-settings
        /// </summary>
        public ICommand ShowToolSettingsCommand => _showToolSettingsCommand;

        /// <summary>
        /// Gets the command for opening the tool-information page
        /// </summary>
        public ICommand ShowToolInformationCommand => _showToolInfoCommand;

        /// <summary>
        /// Gets the command for opening the overviewpage of the projects
        /// </summary>
        public ICommand ShowProjectsCommand => _showProjectsCommand;

        /// <summary>
        /// Creates a new instance of the <see cref="MainViewModel"/> class
        /// </summary>
        public MainViewModel(ToolCommunicationService toolService)
            : base()
        {
            _toolService = toolService;

            _connectToolCommand = new Command(OnConnectTool);
            _disconnectToolCommand = new Command(OnDisconnectTool);
            _showToolSettingsCommand = new Command(OnShowToolSettings);
            _showToolInfoCommand = new Command(OnShowToolInfo);
            _showProjectsCommand = new Command(OnShowProjects);
        }

        /// <inheritdoc />
        public override void OnAppearing()
        {
            // Subscribed on every appearance and removed in OnDisapppearing, so an appearance
            // without a matching disappearance would register the handler twice.
            _toolService.ToolDisconnected += OnToolDisconnected;
            // Copied from the service only at appearance; after that it changes only through this
            // class's own handlers and commands.
            IsConnected = _toolService.IsConnected;
            if (IsConnected)
            {
                IsLoadingInBackground = true;
                // Fire-and-forget: OnAppearing returns at once while the reads continue, and the
                // indicator set above is cleared on both the success and failure paths.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        var info = await _toolService.ConnectedTool.GetToolInfoAsync();
                        ToolType = info.Type;
                        // The profiles are fetched here but the result is not stored by this
                        // class.
                        await _toolService.ConnectedTool.GetUserProfilesAsync();
                        IsLoadingInBackground = false;
                    }
                    catch (Exception exc)
                    {
                        Logger.WriteToLog(exc);
                        // A failing disconnect is only logged, so the state reset and the error
                        // dialog below still run.
                        try
                        {
                            await _toolService.DisconnectAsync();
                        }
                        catch (Exception exc2)
                        {
                            Logger.WriteToLog(exc2);
                        }
                        IsLoadingInBackground = false;
                        IsConnected = false;
                        App.ShowDialog(DialogType.Error, Resources.Resources.FailedToReadToolData);
                    }
                });
            }
        }

        /// <inheritdoc />
        public override void OnDisapppearing()
        {
            _toolService.ToolDisconnected -= OnToolDisconnected;
        }

        /// <summary>
        /// Handles the service's disconnect event by clearing the local state without calling
        /// DisconnectAsync.
        /// </summary>
        private void OnToolDisconnected(object sender, EventArgs e)
        {
            IsConnected = false;
            ToolType = string.Empty;
        }

        private async void OnDisconnectTool()
        {
            // When no tool is connected nothing happens, so the loading indicator is not shown.
            if (IsConnected)
            {
                IsLoading = true;
                // Errors are logged and the state is reset regardless, so the page shows
                // disconnected even when the service call failed.
                try
                {
                    await _toolService.DisconnectAsync();
                }
                catch (Exception exc)
                {
                    Logger.WriteToLog(exc);
                }
                // Cleared to null here, whereas the disconnect event handler clears it to an empty
                // string.
                ToolType = null;
                IsConnected = false;
                IsLoading = false;
            }
        }

        private void OnConnectTool()
        {
            var view = new DiscoverToolsView();
            Navigate(view, false);
        }

        private void OnShowToolInfo()
        {
            var view = new ToolInformationView();
            Navigate(view, false);
        }

        private void OnShowToolSettings()
        {
            var view = new ToolSettingsView();
            // Unlike the other commands in this class, this call leaves Navigate's second argument
            // at its default.
            Navigate(view);
        }

        private void OnShowProjects()
        {
            var view = new ProjectsView();
            Navigate(view, false);
        }
    }
}
