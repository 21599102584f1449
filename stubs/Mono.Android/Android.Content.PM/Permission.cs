// Stand-in for Xamarin.Android's Android.Content.PM.Permission (Mono.Android).
namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
