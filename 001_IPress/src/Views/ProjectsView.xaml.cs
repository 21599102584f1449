/*
 * Shows a view model's active, paused and closed projects as three stacks of buttons. The
 * constructor takes the view model from the binding context set by the XAML and subscribes to each
 * project collection's change event. On any change, the matching handler moves to the main thread
 * and rebuilds that collection's container, one button per project, each running the go-to-project
 * command with its project as parameter.
 */
namespace IPress.Views
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ViewModels;
    using System.Collections.Generic;
    using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
    using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
    using Zenmebex.Logging;
    using System.Collections.Specialized;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsView : ContentView
    {
        private ProjectsViewModel viewModel;
        private readonly Dictionary<Guid, Button> _projectButtons;

        public ProjectsView()
        {
            this._projectButtons = new Dictionary<Guid, Button>();
            InitializeComponent();

            // InitializeComponent must run first because the binding context comes from the XAML;
            // if it is not a ProjectsViewModel, the cast throws.
            this.viewModel = (ProjectsViewModel)this.BindingContext;

            viewModel.ActiveProjects.CollectionChanged += ActiveProjects_CollectionChanged;
            viewModel.PausedProjects.CollectionChanged += PausedProjects_CollectionChanged;
            viewModel.ClosedProjects.CollectionChanged += ClosedProjects_CollectionChanged;
        }

        private void AddProjectButtons(IEnumerable<ProjectListItemDto> projects, IViewContainer<View> container)
        {
            // Clearing first makes every call a full rebuild, so the container mirrors the whole
            // collection whatever kind of change was raised.
            container.Children.Clear();
            foreach (ProjectListItemDto project in projects)
            {
                // CreationDate is read with .Value, so a project with no date throws here.
                string text = project.ProjectName + "\n" + project.CreationDate.Value.ToShortDateString();

                if (project.ProjectState == ProjectState.Open)
                {
                    text += Environment.NewLine + project.OpenProjectStep.ToolSerialNumber;
                }

                // The style follows the state: Open gets projectButtonActive, Paused gets
                // projectButtonPaused, and any other state gets projectButtonClosed.
                var projectButton = new Button
                {
                    Text = text,
                    Command = viewModel.GoToProjectCommand,
                    CommandParameter = project,
                    Style = (project.ProjectState == ProjectState.Open) ? (Style)Application.Current.Resources["projectButtonActive"] : (project.ProjectState == ProjectState.Paused) ? (Style)Application.Current.Resources["projectButtonPaused"] : (Style)Application.Current.Resources["projectButtonClosed"]
                };

                container.Children.Add(projectButton);
            }
        }

        private void ActiveProjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Buttons are built on the main thread because the change may be raised on another
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.AddProjectButtons(viewModel.ActiveProjects, this.activeProjectsLayout);
            });
        }

        private void PausedProjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.AddProjectButtons(viewModel.PausedProjects, this.pausedProjectsLayout);
            });
        }

        private void ClosedProjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.AddProjectButtons(viewModel.ClosedProjects, this.closedProjectsLayout);
            });
        }
    }
}
