/*
 * Creates a view model from the root view and services, binds it before loading the XAML, then
 * initializes it.
 */
using IPress.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPress.Services;

namespace IPress.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutPage : ContentPage
	{
        LayoutPageViewModel viewModel;

        public LayoutPage( View root,  ToolCommunicationService toolService, AuthenticationService authService)
		{
            viewModel = new LayoutPageViewModel(root, toolService, authService);
			BindingContext = viewModel;
			InitializeComponent();
            viewModel.Initialize();
        }

        /// <summary>
        /// Clearing SelectedItem deselects the row at once, so tapping the same row again raises
        /// another selection change.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
	}
}
