// Stand-in for Xamarin.Forms (not served here): the Application (Current, MainPage, Resources, lifecycle calls that
// a host makes through SendStart/SendSleep/SendResume) and its modal stack.
using System.Collections.Generic;

namespace Xamarin.Forms
{
	public class Application : Element
	{
		ResourceDictionary resources;
		Page mainPage;

		public Application()
		{
			Current = this;
		}

		public static Application Current { get; set; }

		public Page MainPage
		{
			get => mainPage;
			set
			{
				if (mainPage == value)
					return;
				RemoveLogicalChild(mainPage);
				mainPage = value;
				AddLogicalChild(value);
				OnPropertyChanged();
			}
		}

		public ResourceDictionary Resources
		{
			get => resources ?? (resources = new ResourceDictionary());
			set
			{
				resources = value;
				ResourceLookup.RefreshAll();
			}
		}

		internal override ResourceDictionary ResourcesOrNull => resources;

		internal List<Page> Modals { get; } = new List<Page>();

		public void SendStart() => OnStart();
		public void SendSleep() => OnSleep();
		public void SendResume() => OnResume();

		protected virtual void OnStart()
		{
		}

		protected virtual void OnSleep()
		{
		}

		protected virtual void OnResume()
		{
		}
	}
}
