/*
 * Shows a project as two tabs, details and operations. Both tab controls share one view model, and
 * each tap handler swaps which control fills the content host, toggles the tab markers and scrolls
 * to the top.
 */
using IPress.Controls;
using IPress.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPress.Resources;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectView : ContentView
    {
        ProjectViewModel viewModel;
        string PlaceholderComment = IPress.Resources.Resources.PlaceholderComment;

        /// <summary>
        /// Built once, so switching tabs reattaches the same instances instead of rebuilding them.
        /// </summary>
        ProjectDetailsControl projectDetails = new ProjectDetailsControl();
        ProjectOperationsControl projectOperations = new ProjectOperationsControl();

        public ProjectView()
        {
            InitializeComponent();
            // Read after InitializeComponent so any context it sets is in place; a null context
            // leaves viewModel null.
            viewModel = (ProjectViewModel)this.BindingContext;
            projectDetails.BindingContext = viewModel;
            projectOperations.BindingContext = viewModel;

            // Opens on the details tab.
            tapProjectInfo_Tapped(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Writes go to the shared view model, so both tab controls see the new id.
        /// </summary>
        public int? ProjectId { get { return viewModel.ProjectId; } set { viewModel.ProjectId = value; } }

        void tapProjectInfo_Tapped(object sender, System.EventArgs e)
        {
            projectInfoActiveMarker.IsVisible = true;
            projectOperationsActiveMarker.IsVisible = false;
            setContentView.Content = projectDetails;
            // Not awaited, so the handler returns before the scroll finishes.
            tableViewScrollView.ScrollToAsync(0,0,false);
        }

        void tapProjectOperations_Tapped(object sender, System.EventArgs e)
        {
            projectInfoActiveMarker.IsVisible = false;
            projectOperationsActiveMarker.IsVisible = true;
            setContentView.Content = projectOperations;
            tableViewScrollView.ScrollToAsync(0,0,false);
        }
    }
}
