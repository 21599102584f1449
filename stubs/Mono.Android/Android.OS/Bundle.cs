// Stand-in for Xamarin.Android's Android.OS.Bundle (Mono.Android): the saved state an activity is created with.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
