// Stand-in for Xamarin.Android's Java.Lang.Object (Mono.Android): the base of the Java-bound types the app uses.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public System.IntPtr Handle { get; protected set; }

        /// <summary>
        /// Releases nothing here, unlike Xamarin.Android, which frees the Java reference.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
