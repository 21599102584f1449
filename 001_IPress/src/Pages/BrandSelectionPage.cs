using IPress.Views;
using Xamarin.Forms;

namespace IPress.Pages
{
	/// <summary>
	/// The modal page hosting the <see cref="BrandSelectorView"/>; the view model closes it when a brand is chosen.
	/// </summary>
	public class BrandSelectionPage : ContentPage
	{
		public BrandSelectionPage()
		{
			// Each page instance gets its own new selector view.
			Content = new BrandSelectorView();
		}
	}
}
