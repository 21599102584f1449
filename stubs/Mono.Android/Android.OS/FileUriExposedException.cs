// Stand-in for Xamarin.Android's Android.OS.FileUriExposedException (Mono.Android): Android 7 (API 24) and later refuse a file:// URI handed to another app.
namespace Android.OS
{
    public class FileUriExposedException : System.Exception
    {
        public FileUriExposedException(string message) : base(message)
        {
        }
    }
}
