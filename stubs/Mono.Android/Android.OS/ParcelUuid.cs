// Stand-in for Xamarin.Android's Android.OS.ParcelUuid (Mono.Android): a UUID that can be handed to the system (scan filters).
namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }
    }
}
