// Stand-in for Xamarin.Android's Android.Runtime.ResourceIdManager (Mono.Android): the resource ids here are the designers' own values.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
