// Stand-in for Xamarin.Android's Android.OS.IParcelable (Mono.Android): a value an intent can carry as an extra.
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
