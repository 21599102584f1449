// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init has nothing to set up, as the stand-in's Device
// and DependencyService need no platform services.
namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
        }
    }
}
