/*
 * Code-behind for a registration view: a click on the terms-of-use and privacy preview is marked
 * handled and runs the view model's command to show the terms.
 */
using IPress.Controls;
using IPress.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationView : ContentView
    {
        RegistrationViewModel _viewModel;

        public RegistrationView()
        {
            InitializeComponent();
            // Read once after InitializeComponent, so a later BindingContext change does not reach
            // the click handler.
            _viewModel = (RegistrationViewModel)base.BindingContext;
        }

        public void OnTermsOfUseAndDataPrivacyPreviewClicked(object sender, ClickEventArgs e)
        {
            e.IsHandled = true;

            // If the command is unset, the click is still marked handled but does nothing.
            if (_viewModel.ShowTermsOfUseCommand != null)
            {
                _viewModel.ShowTermsOfUseCommand.Execute(null);
            }
        }
    }
}
