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

        ProjectDetailsControl pDC = new ProjectDetailsControl();
        ProjectOperationsControl pOC = new ProjectOperationsControl();

        public ProjectView()
        {
            InitializeComponent();
            viewModel = (ProjectViewModel)this.BindingContext;
            pDC.BindingContext = viewModel;
            pOC.BindingContext = viewModel;

            tapProjectInfo_Tapped(this, System.EventArgs.Empty);
        }

        public int? ProjectId { get { return viewModel.ProjectId; } set { viewModel.ProjectId = value; } }

        void tapProjectInfo_Tapped(object e, System.EventArgs o)
        {
            projectInfoActiveMarker.IsVisible = true;
            projectOperationsActiveMarker.IsVisible = false;
            setContentView.Content = pDC;
            tableViewScrollView.ScrollToAsync(0,0,false);
        }

        void tapProjectOperations_Tapped(object e, System.EventArgs o)
        {
            projectInfoActiveMarker.IsVisible = false;
            projectOperationsActiveMarker.IsVisible = true;
            setContentView.Content = pOC;
            tableViewScrollView.ScrollToAsync(0,0,false);
        }
    }
}
