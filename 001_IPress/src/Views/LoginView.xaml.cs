using IPress.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class LoginView : ContentView
    {
        public LoginView()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
