/*
 * Keeps the view given to the constructor and returns that same instance through the read-only
 * RootView property.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace IPress.Services
{
    public class NavigationService
    {
        private readonly View rootView;
        private View currentView;

        private List<View> navigationHistory;

        public NavigationService(View root)
        {
            rootView = root;
        }

        public View RootView => rootView;
    }
}
