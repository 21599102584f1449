/*
 * Code-behind for a Xamarin.Forms view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectOperationsControl : ContentView
    {
        public ProjectOperationsControl()
        {
            // Builds the XAML-declared children; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
