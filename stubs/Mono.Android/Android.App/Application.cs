// Stand-in for Xamarin.Android's Android.App.Application (Mono.Android): the application context (its files folder is DeviceScreen.FilesPath).
namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }
}
