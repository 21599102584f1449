// Stand-in for Xamarin.Android's Android.App.Result (Mono.Android): how a started activity ended.
namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }
}
