// Stand-in for Xamarin.Android's Android.Content.PM.ConfigChanges (Mono.Android): the changes an activity handles itself.
namespace Android.Content.PM
{
    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        UiMode = 0x200
    }
}
