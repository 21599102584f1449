/*
 * Content view whose whole layout comes from its paired XAML, compiled at build time.
 */
using IPress.Converters;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectDetailsControl : ContentView
	{
		public ProjectDetailsControl ()
		{
			// Builds the XAML-declared children; without this call the view stays empty.
			InitializeComponent();
		}
	}
}
