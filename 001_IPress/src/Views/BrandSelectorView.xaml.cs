/*
 * Code-behind for a Xamarin.Forms view whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandSelectorView
    {
        public BrandSelectorView()
        {
            // Builds the XAML-declared elements; they are unset before this call.
            InitializeComponent();
        }
    }
}
