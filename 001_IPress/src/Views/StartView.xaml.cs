/*
 * Xamarin.Forms view whose constructor only builds its layout from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPress.ViewModels;

namespace IPress.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StartView : ContentView
	{
		public StartView ()
		{
			// Skipping this call leaves the view with no XAML-defined child elements.
			InitializeComponent ();
		}
	}
}
