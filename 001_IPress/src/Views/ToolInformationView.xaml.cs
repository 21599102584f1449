/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToolInformationView : ContentView
	{
		public ToolInformationView()
		{
			// Builds the XAML-defined child elements, so it must run before they are used.
			InitializeComponent();
		}
	}
}
