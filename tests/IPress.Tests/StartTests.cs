/*
 * Checks the screens recorded while the app started: an information dialog about location access
 * first, then permission requests for fine location and Bluetooth scanning, and finally the brand
 * selection page laid over the layout page's start view.
 */
using System.Linq;
using Xunit;

namespace IPress.Tests
{
    /// <summary>The program's start: Android launches MainActivity (002), which asks for the permissions and loads the app (001).</summary>
    public class StartTests
    {
        [Fact]
        public void TheStartAsksForPermissionsThenShowsTheStartViewUnderTheBrandSelection()
        {
            var screens = AppSession.StartScreens;

            Assert.StartsWith("dialog: " + IPress.Resources.Resources.Information, screens[0]);
            Assert.Contains(IPress.Resources.Resources.LocationAccessNeeded, screens[0]);
            Assert.Contains(screens, s => s.StartsWith("permission request:") && s.Contains("ACCESS_FINE_LOCATION"));
            Assert.Contains(screens, s => s.StartsWith("permission request:") && s.Contains("BLUETOOTH_SCAN"));
            // The last recorded screen is the one the start settles on.
            var first = screens.Last();
            Assert.StartsWith("(on top of LayoutPage with StartView)", first);
            Assert.Contains("BrandSelectionPage:", first);
            Assert.Contains("BrandSelectorView:", first);
        }
    }
}
