// Stand-in for Xamarin.Android's Android.OS.Build and BuildVersionCodes (Mono.Android): the phone runs Android 12 (API 31).
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        Q = 29,
        S = 31
    }
}
