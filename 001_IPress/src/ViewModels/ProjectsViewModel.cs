/*
 * Loads the signed-in user's projects from the API and splits them into three bound lists: paused
 * and active (both without a closing date) and closed. OnAppearing first checks the login, then
 * runs the base tool-info loading and starts TryGetProjectsAsync on a worker thread. That method
 * fetches on the worker thread and rebuilds the lists on the main thread. The create and go-to
 * commands both open a ProjectView; the go-to command also passes the chosen project's id.
 */
using IPress.Models;
using IPress.Services;
using IPress.Views;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public class ProjectsViewModel : ToolInfoViewModelBase
    {
        #region Private fields
        private ApiCommunicationService _apiService;
        private AuthenticationService _authService;

        /// <summary>
        /// The three lists are readonly and are only cleared and refilled, so bindings to
        /// ActiveProjects and the others keep the same instances across reloads.
        /// </summary>
        private readonly ObservableCollection<ProjectListItemDto> _activeProjects = new ObservableCollection<ProjectListItemDto>();
        private readonly ObservableCollection<ProjectListItemDto> _pausedProjects = new ObservableCollection<ProjectListItemDto>();
        private readonly ObservableCollection<ProjectListItemDto> _closedProjects = new ObservableCollection<ProjectListItemDto>();

        /// <summary>
        /// Set on the first logged-out appearance and never reset in this class. It marks whether
        /// the login request has already been made.
        /// </summary>
        private bool _triedSignIn;

        private readonly ICommand _createCommand;
        private readonly ICommand _goToCommand;
        #endregion

        #region Constructor
        public ProjectsViewModel(ApiCommunicationService apiService, AuthenticationService authService, ToolCommunicationService toolService)
            : base(toolService)
        {
            _triedSignIn = false;
            _apiService = apiService;
            _authService = authService;
            _createCommand = new Command(() => OnGoToCreateProject());
            // The command parameter arrives as object, and OnGoToProject ignores anything that is
            // not a ProjectListItemDto.
            _goToCommand = new Command(p => OnGoToProject(p));
        }
        #endregion

        #region Public properties
        public ObservableCollection<ProjectListItemDto> ActiveProjects { get => _activeProjects; }

        public ObservableCollection<ProjectListItemDto> PausedProjects { get => _pausedProjects; }

        public ObservableCollection<ProjectListItemDto> ClosedProjects { get => _closedProjects; }

        public ICommand CreateProjectCommand { get => _createCommand; }

        public ICommand GoToProjectCommand { get => _goToCommand; }
        #endregion

        #region Public overridden methods
        public override void OnAppearing()
        {
            //try login if the user is not logged in
            if (!_authService.IsLoggedIn)
            {
                // On the first logged-out appearance the page asks for a login and remembers that
                // it did. On any later appearance while still logged out, it leaves the page
                // instead of asking again.
                if (!_triedSignIn)
                {
                    _triedSignIn = true;

                    _authService.RequestLogIn();
                }
                else if (_triedSignIn)
                {
                    GoBack();
                }

                // No projects are loaded and no tool data is read without a login.
                return;
            }

            base.OnAppearing();

            IsLoading = true;

            // The request runs off the UI thread. IsLoading stays true until TryGetProjectsAsync
            // resets it, which happens in each of its result branches.
            Task.Run(() => TryGetProjectsAsync());
        }
        #endregion

        #region Private methods
        private void OnGoToCreateProject()
        {
            var page = new ProjectView();
            Navigate(page);
        }

        private void OnGoToProject(object projectObj)
        {
            if (projectObj is ProjectListItemDto project)
            {
                var page = new ProjectView()
                {
                    ProjectId = project.ProjectId,
                };
                Navigate(page);
            }
        }

        private async Task TryGetProjectsAsync()
        {
            var projects = await _apiService.GetProjectsAsync();
            if (projects.Result == HttpResult.Success)
            {
                //set check for latest project
                var lastIndex = Array.IndexOf(projects.Content, projects.Content.LastOrDefault(p => !p.ClosingDate.HasValue));
                if (lastIndex > -1)
                {
                    projects.Content[lastIndex].IsLastProject = true;
                }

                //UI elements can only be adjusted from the main thread, so move UI operations to main thread,
                //keep potential long-running requests on the worker thread (otherwise UI gets stuck)!
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing before refilling keeps a reload from duplicating entries.
                    _pausedProjects.Clear();
                    _activeProjects.Clear();
                    _closedProjects.Clear();

                    //first, fill all projects in incomplete-pause list
                    var pausedProjects = projects.Content.Where(p => p.ClosingDate.HasValue == false && p.ProjectState == ProjectState.Paused)
                        .OrderByDescending(p => p.CreationDate);

                    foreach (var project in pausedProjects)
                    {
                        _pausedProjects.Add(project);
                    }

                    //then, fill all incompleted and not-paused projects in active list
                    var activeProjects = projects.Content.Where(p => p.ClosingDate.HasValue == false && p.ProjectState != ProjectState.Paused)
                        .OrderByDescending(p => p.CreationDate);

                    foreach (var project in activeProjects)
                    {
                        _activeProjects.Add(project);
                    }
                    // If the newest active project, which comes first after the descending sort,
                    // carries the flag, the flag is removed. A flag on a paused or an older active
                    // project stays.
                    if(_activeProjects.FirstOrDefault()?.IsLastProject == true)
                    {
                        _activeProjects.FirstOrDefault().IsLastProject = false;
                    }

                    //then, fill all complete projects in close list
                    var closedProjects = projects.Content.Where(p => p.ClosingDate.HasValue == true)
                        .OrderByDescending(p => p.ClosingDate);

                    foreach (var project in closedProjects)
                    {
                        _closedProjects.Add(project);
                    }

                    // Publishes the newest active project's id as a string under the "Projects"
                    // key. Nothing is sent when there are no active projects.
                    if (_activeProjects.Any())
                    {
                        MessagingCenter.Send<object, string>(this, "Projects", _activeProjects[0].ProjectId.ToString());
                        System.Diagnostics.Debug.WriteLine("project sent");
                    }
                    IsLoading = false;
                });
            }
            else if (projects.Result == HttpResult.Failed)
            {
                // A failed request shows the server error dialog, and IsLoading is reset in the
                // same main-thread call.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoading = false;
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorContactingServer);
                });
            }
            else
            {
                //cancelled => do nothing but hide loading and unblock UI
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoading = false;
                });
            }
        }
        #endregion
    }
}
