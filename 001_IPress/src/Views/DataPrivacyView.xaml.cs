/*
 * Backs a compiled-XAML content view that can show a passed URL in its label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataPrivacyView : ContentView
    {
        public DataPrivacyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML first, so urlLabel exists before its text is set.
        /// </summary>
        public DataPrivacyView(string url) : this()
        {
            urlLabel.Text = url;
        }
    }
}
