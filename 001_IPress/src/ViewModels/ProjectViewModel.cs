/*
 * Drives the screen for a single project: with no ProjectId it offers to create one, otherwise it
 * loads the project from the API and exposes its name, comment, dates, status and numbered tool
 * operations. Tool check-in and check-out read data from the Bluetooth-connected tool through
 * ToolCommunicationService and post it to ApiCommunicationService; after a successful server
 * change, LoadAsync is called to refresh the state. LoadAsync sets ProjectStatus, LastToolName and
 * _lastTotalOperations, and the other commands read them to decide what is allowed. Closing first
 * checks out an active tool, then closes once the project is paused. Report commands fetch the
 * project again and build a PDF from it.
 */
using Autofac;
using IPress.Models;
using AppResources = IPress.Resources.Resources;
using IPress.Services;
using IPress.Views;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Zenmebex.Logging;
using PdfSharpCore.Pdf;
using System.IO;
using IPress.Helpers;

namespace IPress.ViewModels
{
    public class ProjectViewModel : ToolInfoViewModelBase
    {
        #region Fields, Properties

        private readonly ApiCommunicationService _apiService;
        private readonly AuthenticationService _authService;
        private readonly ToolCommunicationService _toolService;
        /// <summary>
        /// Set on the first appearance while logged out; on a later appearance that is still logged
        /// out the page goes back instead of requesting login again. Nothing in this class resets
        /// it.
        /// </summary>
        private bool _redirectingToLogInPage;
        /// <summary>
        /// Comment as last loaded from the server, compared with the trimmed input in
        /// OnDisapppearing to decide whether a save is needed.
        /// </summary>
        private string _comment;
        /// <summary>
        /// StartToolCounter of the latest step without an EndDate, or null when there is no open
        /// step; check-out subtracts it from the tool's current total to know how many history
        /// entries to read.
        /// </summary>
        private int? _lastTotalOperations;

        /// <summary>
        /// Null means the project has not been created on the server yet; OnAppearing and most
        /// commands branch on this.
        /// </summary>
        public int? ProjectId { get; set; }

        private string _userName;
        public string UserName
        {
            get => _userName;
            private set => Set(ref _userName, value);
        }

        private string _projectName;
        public string ProjectName
        {
            get => _projectName;
            private set => Set(ref _projectName, value);
        }

        private string _inputProjectName;
        public string InputProjectName
        {
            get => _inputProjectName;
            set => Set(ref _inputProjectName, value);
        }

        private string _inputComment;
        public string InputComment
        {
            get => _inputComment;
            set => Set(ref _inputComment, value);
        }

        private string _lastToolName;
        public string LastToolName
        {
            get => _lastToolName;
            set => Set(ref _lastToolName, value);
        }

        private DateTime? _startDate;
        public DateTime? StartDate
        {
            get => _startDate;
            private set
            {
                // StartDateString is computed from this value, so its change is raised here for
                // bindings to refresh.
                Set(ref _startDate, value);
                OnPropertyChanged(nameof(StartDateString));
            }
        }

        /// <summary>
        /// Formats as day.month.year, e.g. 3 March 2021 gives "03.03.2021"; no date gives an empty
        /// string.
        /// </summary>
        public string StartDateString =>
            StartDate.HasValue ? StartDate.Value.ToString("dd.MM.yyyy") : string.Empty;

        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get => _endDate;
            private set
            {
                // EndDateString is computed, so its change is raised alongside.
                Set(ref _endDate, value);
                OnPropertyChanged(nameof(EndDateString));
            }
        }

        public string EndDateString =>
            EndDate.HasValue ? EndDate.Value.ToString("dd.MM.yyyy") : string.Empty;

        private int _operationsCount;
        public int OperationsCount
        {
            get => _operationsCount;
            private set => Set(ref _operationsCount, value);
        }

        private int _operationsOkCount;
        public int OperationsOkCount
        {
            get => _operationsOkCount;
            private set => Set(ref _operationsOkCount, value);
        }

        private int _operationsNotOkCount;
        public int OperationsNotOkCount
        {
            get => _operationsNotOkCount;
            private set => Set(ref _operationsNotOkCount, value);
        }

        private ObservableCollection<ProjectOperation> _operations;
        public ObservableCollection<ProjectOperation> Operations
        {
            get => _operations;
            private set => Set(ref _operations, value);
        }

        private ProjectOperation _selectedOperation;
        public ProjectOperation SelectedOperation
        {
            get => _selectedOperation;
            set
            {
                Set(ref _selectedOperation, value);
                // Selecting a row opens the operation's edit page right away; clearing the
                // selection to null does nothing further.
                if (value != null)
                    EditProjectOperationCommand?.Execute(value);
            }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => Set(ref _isReadOnly, value);
        }

        private ProjectStatus _projectStatus;
        public ProjectStatus ProjectStatus
        {
            get => _projectStatus;
            private set => Set(ref _projectStatus, value);
        }

        private readonly ICommand _createProjectCommand;
        public ICommand CreateProjectCommand => _createProjectCommand;

        private readonly ICommand _abortCreationCommand;
        public ICommand AbortCreationCommand => _abortCreationCommand;

        private readonly ICommand _checkInToolCommand;
        public ICommand CheckInToolCommand => _checkInToolCommand;

        private readonly ICommand _checkOutToolCommand;
        public ICommand CheckOutToolCommand => _checkOutToolCommand;

        private readonly ICommand _closeProjectCommand;
        public ICommand CloseProjectCommand => _closeProjectCommand;

        private readonly ICommand _showReportCommand;
        public ICommand ShowReportCommand => _showReportCommand;

        private readonly ICommand _shareReportCommand;
        public ICommand ShareReportCommand => _shareReportCommand;

        private readonly ICommand _deleteProjectCommand;
        public ICommand DeleteProjectCommand => _deleteProjectCommand;

        private readonly ICommand _editProjectOperationCommand;
        public ICommand EditProjectOperationCommand => _editProjectOperationCommand;

        #endregion

        #region Ctor

        /// <summary>
        /// The tool service is passed to the base class and also kept here for connection checks
        /// and reading tool data.
        /// </summary>
        public ProjectViewModel(ApiCommunicationService apiService, AuthenticationService authService, ToolCommunicationService toolService)
            : base(toolService)
        {
            _apiService = apiService;
            _authService = authService;
            _toolService = toolService;

            Operations = new ObservableCollection<ProjectOperation>();

            _createProjectCommand = new Command(CreateProject);
            _abortCreationCommand = new Command(AbortCreation);
            _checkInToolCommand = new Command(CheckInToolAsync);
            _checkOutToolCommand = new Command(CheckOutToolAsync);
            _closeProjectCommand = new Command(CloseProjectAsync);
            _showReportCommand = new Command(ShowReportAsync);
            _shareReportCommand = new Command(ShareReportAsync);
            _deleteProjectCommand = new Command(DeleteProjectAsync);
            // Generic command so the selected ProjectOperation can be passed as the parameter.
            _editProjectOperationCommand = new Command<object>(EditProjectOperation);
        }

        #endregion

        #region Methods

        public override void OnAppearing()
        {
            // While logged out nothing below runs: the first time a login is requested, later the
            // page is left.
            if (!_authService.IsLoggedIn)
            {
                if (!_redirectingToLogInPage)
                {
                    _redirectingToLogInPage = true;
                    _authService.RequestLogIn();
                }
                else
                    GoBack();

                return;
            }

            base.OnAppearing();

            // New project: a default name of the user name plus the current date and time is
            // proposed, and status New selects the creation UI.
            if (!ProjectId.HasValue)
            {
                InputProjectName = $"{_authService.CurrentUserName} {DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")}";
                ProjectStatus = ProjectStatus.New;
                return;
            }

            // Loading runs in the background and is not awaited; LoadAsync pushes the operation
            // list to the UI on the main thread.
            Task.Run(() => LoadAsync(ProjectId.Value));
        }

        public override void OnDisapppearing()
        {
            // Saves only for an existing, editable project whose cleaned name or comment differs
            // from the loaded values; the save is started without waiting for it.
            if (ProjectId.HasValue && !IsReadOnly && (GetProjectNameValue() != ProjectName || GetCommentValue() != _comment))
                Task.Run(() => SaveInputDataAsync());
        }

        private void EditProjectOperation(object parameter)
        {
            if (parameter is ProjectOperation po)
            {
                // The first argument tells the edit view whether the project is closed.
                var editPage = new ToolOperationEditView(ProjectStatus == ProjectStatus.Closed, ProjectId.Value, po.ToolSerialNumber, po);
                Navigate(editPage, false);
            }
        }

        private string GetProjectNameValue()
        {
            var currentName = InputProjectName ?? string.Empty;            
            // Trims first, then removes every Environment.NewLine sequence, e.g. " A\nB " becomes
            // "A\nB" and then "AB" where NewLine is "\n".
            return currentName.Trim().Replace(Environment.NewLine, string.Empty);
        }

        private string GetCommentValue()
        {
            return (InputComment ?? string.Empty).Trim();
        }

        /// <summary>
        /// Runs only before the project exists, so repeated taps after creation do nothing.
        /// </summary>
        private async void CreateProject()
        {
            if (!ProjectId.HasValue)
            {
                IsLoading = true;
                var response = await _apiService.AddProjectAsync(GetProjectNameValue(), GetCommentValue());
                if (response.Result == HttpResult.Success)
                {
                    // The new id makes the view model behave as an existing project from now on;
                    // LoadAsync fills in status and the other fields.
                    ProjectId = response.Content.ProjectId;
                    await LoadAsync(ProjectId.Value);
                }
                else if (response.Result == HttpResult.Failed)
                {
                    App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                }
                // LoadAsync already clears IsLoading on success; this also clears it after a
                // failed or other response.
                IsLoading = false;
            }
        }

        private void AbortCreation()
        {
            GoBack();
        }

        private async void CheckInToolAsync()
        {
            // Check-in is only offered for a paused project, i.e. one with no tool currently
            // checked in.
            if (!ProjectId.HasValue || ProjectStatus != ProjectStatus.Paused)
                return;

            if (!_toolService.IsConnected)
            {
                await App.ShowDialogAsync(DialogType.Information, AppResources.TextPleaseConnectTool);
                // Asks the tool service to connect and leaves; the user must start check-in again
                // once connected.
                _toolService.RequestConnection();
                return;
            }

            var result = await App.ShowYesNoDialogAsync(AppResources.QuestionCheckInCurrentTool);
            if (!result)
                return;

            IsLoading = true;

            Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexToolInfo toolInfo;
            try
            {
                // Any failure reading the tool aborts check-in before anything is sent to the
                // server.
                toolInfo = await _toolService.ConnectedTool.GetToolInfoAsync();
            }
            catch (Exception e)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorReadingToolData);
                return;
            }

            // Starts a step with the current user, tool serial and the tool's current total
            // operation count; check-out later reads the open step's StartToolCounter to compute
            // how many operations are new.
            var response = await _apiService.AddProjectStepAsync(ProjectId.Value, _authService.CurrentUserName, toolInfo.SerialNumber, toolInfo.TotalOperations);
            if (response.Result == HttpResult.Success)
            {
                // LoadAsync clears IsLoading and refreshes ProjectStatus.
                await LoadAsync(ProjectId.Value);
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorToolAlreadyInOtherProject);
            }
            else if (response.Result == HttpResult.Failed)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
            }
        }

        /// <summary>
        /// Sends the cleaned name and comment; only a Failed result is reported.
        /// </summary>
        private async Task SaveInputDataAsync()
        {
            var response = await _apiService.UpdateProjectAsync(ProjectId.Value, GetProjectNameValue(), GetCommentValue());
            if (response.Result == HttpResult.Failed)
            {
                App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
            }
        }

        /// <summary>
        /// Command entry point; the success flag is only needed by CloseProjectAsync.
        /// </summary>
        private async void CheckOutToolAsync()
        {
            await CheckOutConnectedToolAsync();
        }

        /// <summary>
        /// Returns true only after the new operations are uploaded, the step is closed and the
        /// project is reloaded; every early exit clears IsLoading and returns false.
        /// </summary>
        private async Task<bool> CheckOutConnectedToolAsync()
        {
            // Check-out only applies while a tool is checked in, i.e. status Active.
            if (!ProjectId.HasValue || ProjectStatus != ProjectStatus.Active)
                return false;

            if (!_toolService.IsConnected)
            {
                await App.ShowDialogAsync(DialogType.Information, AppResources.TextPleaseConnectTool);
                _toolService.RequestConnection();
                return false;
            }

            IsLoading = true;
            Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexTool connectedTool = _toolService.ConnectedTool;

            Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexToolInfo toolInfo;
            try
            {
                toolInfo = await connectedTool.GetToolInfoAsync();
            }
            catch (Exception e)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorReadingToolData);
                return false;
            }

            // LastToolName is the serial of the current user's latest step, so only the tool that
            // this user checked in can be checked out.
            if (LastToolName != toolInfo.SerialNumber)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorConnectedToWrongTool);
                return false;
            }

            var operations = new List<Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexToolOperation>();
            // The difference between counters is the number of new operations, e.g. total 130 with
            // a step start of 120 gives 10, read as history indices 0 to 9; zero or less reads
            // nothing.
            int operationsCount = toolInfo.TotalOperations - _lastTotalOperations.Value;
            try
            {
                for (int i = 0; i < operationsCount; i++)
                {
                    var operation = await connectedTool.GetHistoryDataAsync(i);
                    operations.Add(operation);
                }                
            }
            catch (Exception e)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorReadingToolData);
                return false;
            }          

            // Nothing to upload when the counter did not move; the step is still closed below.
            if (operations.Count > 0 )
            {
                var addOperationsResponse = await _apiService.AddProjectStepOperationsAsync(ProjectId.Value, toolInfo.SerialNumber, operations);
                if (addOperationsResponse.Result != HttpResult.Success)
                {
                    IsLoading = false;
                    App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                    return false;
                }
            }

            // Closes the step with the tool's final counter and its last service date.
            var closeStepResponse = await _apiService.CloseProjectStepAsync(ProjectId.Value, toolInfo.SerialNumber, toolInfo.TotalOperations, toolInfo.LastServiceDate);
            if (closeStepResponse.Result != HttpResult.Success)
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                return false;
            }

            // Reloading updates ProjectStatus, which CloseProjectAsync checks again after calling
            // this method.
            await LoadAsync(ProjectId.Value);
            IsLoading = false;
            return true;
        }

        private async void CloseProjectAsync()
        {
            // Undefined and Closed projects cannot be closed.
            if (ProjectId.HasValue && (ProjectStatus != ProjectStatus.Undefined && ProjectStatus != ProjectStatus.Closed))
            {
                // The result is ignored; if check-out fails the status stays Active and the Paused
                // branch below is skipped without a message.
                if (ProjectStatus == ProjectStatus.Active)
                    await CheckOutConnectedToolAsync();

                if (ProjectStatus == ProjectStatus.Paused)
                {
                    // Closing also sends the current name and comment input, so edits made on this
                    // page are kept.
                    var response = await _apiService.CloseProjectAsync(ProjectId.Value, GetProjectNameValue(), GetCommentValue());
                    if (response.Result == HttpResult.Success)
                    {
                        await LoadAsync(ProjectId.Value);
                    }
                    else if (response.Result == HttpResult.Failed)
                    {
                        IsLoading = false;
                        App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                    }
                }                
            }
        }


        /// <summary>
        /// Fetches the project and maps it into the bindable properties; on failure it shows an
        /// error and leaves the page.
        /// </summary>
        private async Task LoadAsync(int projectId)
        {
            IsLoading = true;

            var response = await _apiService.GetProjectAsync(projectId);
            
            IsLoading = false;

            if (response.Result != HttpResult.Success)
            {
                App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                GoBack();
                return;
            }
            

            var projectInfos = response.Content;

            // ProjectId is a plain auto-property with no change notification, so bindings are told
            // here after it may have been set.
            OnPropertyChanged(nameof(ProjectId));
            UserName = projectInfos.UserName;
            // Input and stored name start equal, so OnDisapppearing sees no change until the user
            // edits.
            InputProjectName = ProjectName = projectInfos.ProjectName;
            // Null when the current user has no step in this project, which makes the serial check
            // in check-out fail.
            LastToolName = projectInfos.ProjectSteps.LastOrDefault(x => x.UserName == _authService.CurrentUserName)?.ToolSerialNumber;

            StartDate = projectInfos.CreationDate;
            EndDate = projectInfos.ClosingDate;
            ProjectStatus = projectInfos.ProjectState.ToProjectStatus();
            IsReadOnly = ProjectStatus == ProjectStatus.Closed;
            // A null comment becomes empty so it compares equal to the empty cleaned input.
            InputComment = _comment = projectInfos.Comment ?? string.Empty;
            // Null when every step has an EndDate, i.e. no tool is checked in.
            _lastTotalOperations = projectInfos.ProjectSteps.LastOrDefault(x => !x.EndDate.HasValue)?.StartToolCounter;
            var operationsCount = projectInfos.ProjectSteps
                .SelectMany(s => s.Operations)
                .Count();
            // Operations are flattened in step order and numbered from 1 across all steps, e.g. a
            // first step with 2 operations and a second with 3 gives numbers 1 to 5, the second
            // step starting at 3.
            var operations = projectInfos.ProjectSteps
                .SelectMany(s => s.Operations.Select(o => new { Operation = o, s.ToolSerialNumber }))
                .Select((x, i) => new ProjectOperation(x.Operation, x.ToolSerialNumber, i + 1))
                .ToList();

            // Runs on the main thread because LoadAsync may be running on a pool thread via
            // Task.Run.
            Device.BeginInvokeOnMainThread(() =>
            {
                OperationsCount = operationsCount;
                OperationsOkCount = operations.Count(o => o.IsOperationSuccessful());
                // Every operation that is not successful counts as not OK, so the two counts add
                // up to the total.
                OperationsNotOkCount = operationsCount - OperationsOkCount;
                Operations = new ObservableCollection<ProjectOperation>(operations);
            });
        }

        /// <summary>
        /// Only closed projects have a report; the project is fetched again so the PDF reflects the
        /// server state.
        /// </summary>
        private async void ShowReportAsync()
        {
            if (ProjectId.HasValue && ProjectStatus == ProjectStatus.Closed)
            {
                var response = await _apiService.GetProjectAsync(ProjectId.Value);
                if (response.Result == HttpResult.Success)
                {
                    string filePath = string.Empty;
                    PdfDocument doc = null;
                    MemoryStream pdfStream = null;
                    try
                    {
                        filePath = "ServiceReport.pdf";
                        // Platform file access is resolved through the Xamarin DependencyService.
                        var writer = Xamarin.Forms.DependencyService.Get<IFileHandling>();

                        doc = PdfGenerator.CreateServiceReport(response.Content);
                        pdfStream = new MemoryStream();
                        // The document is saved to memory and its bytes are written through the
                        // platform writer under a relative file name.
                        doc.Save(pdfStream);
                        writer.WriteBinaryFile(filePath, pdfStream.ToArray());

                        if (!writer.TryOpenPdf(filePath))
                        {
                            App.ShowDialog(DialogType.Information, AppResources.ErrorOpenFile);
                            // Returning here still runs the finally block, so the stream and
                            // document are disposed.
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        App.ShowDialog(DialogType.Information, AppResources.ErrorGeneratingReport);
                        // Any error while generating, writing or opening is shown to the user and
                        // logged.
                        Logger.WriteToLog(e, LogLevel.Error);
                    }
                    finally
                    {
                        if (pdfStream != null)
                            pdfStream.Dispose();
                        if (doc != null)
                            doc.Dispose();
                    }
                }
                else if (response.Result == HttpResult.Failed)
                {
                    App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                }
            }
        }

        /// <summary>
        /// Same report generation as ShowReportAsync, but the written file is handed to the
        /// platform share function instead of opened.
        /// </summary>
        private async void ShareReportAsync()
        {
            if (ProjectId.HasValue && ProjectStatus == ProjectStatus.Closed)
            {
                var response = await _apiService.GetProjectAsync(ProjectId.Value);
                if (response.Result == HttpResult.Success)
                {
                    string filePath = string.Empty;
                    PdfDocument doc = null;
                    MemoryStream pdfStream = null;
                    try
                    {
                        filePath = "ServiceReport.pdf";
                        var writer = Xamarin.Forms.DependencyService.Get<IFileHandling>();

                        doc = PdfGenerator.CreateServiceReport(response.Content);
                        pdfStream = new MemoryStream();
                        doc.Save(pdfStream);
                        writer.WriteBinaryFile(filePath, pdfStream.ToArray());

                        writer.ShareFile(filePath);
                    }
                    catch (Exception e)
                    {
                        App.ShowDialog(DialogType.Information, AppResources.ErrorGeneratingReport);
                        Logger.WriteToLog(e, LogLevel.Error);
                    }
                    finally
                    {
                        if (pdfStream != null)
                            pdfStream.Dispose();
                        if (doc != null)
                            doc.Dispose();
                    }
                }
                else if (response.Result == HttpResult.Failed)
                {
                    App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                }
            }
        }

        /// <summary>
        /// Deletion asks for confirmation; IsLoading is set before the dialog and cleared on every
        /// path.
        /// </summary>
        private async void DeleteProjectAsync()
        {
            IsLoading = true;
            var confirm = await App.ShowYesNoDialogAsync(AppResources.RequestDeleteProject);
            if (confirm)
            {
                var response = await _apiService.DeleteProjectAsync(ProjectId.Value);
                // Only a Failed result keeps the page; any other result is treated as deleted and
                // the page is left.
                if (response.Result == HttpResult.Failed)
                {
                    IsLoading = false;
                    App.ShowDialog(DialogType.Information, AppResources.ErrorContactingServer);
                    return;
                }

                IsLoading = false;
                GoBack();
            }
            else
                IsLoading = false;
        }

        #endregion

    }
}
