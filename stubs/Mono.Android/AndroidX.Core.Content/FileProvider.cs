// Stand-in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): content:// URIs for the app's private files, under the root
// that the Android head's res/xml/file_paths.xml names ("files", the files folder); another app reads one only when the intent grants it.
namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var root = System.IO.Path.GetFullPath(context.FilesDir.AbsolutePath) + System.IO.Path.DirectorySeparatorChar;
            var path = System.IO.Path.GetFullPath(file.AbsolutePath);
            if (!path.StartsWith(root))
                throw new System.ArgumentException("Failed to find configured root that contains " + path);
            return Android.Net.Uri.Parse("content://" + authority + "/files/" + path.Substring(root.Length).Replace(System.IO.Path.DirectorySeparatorChar, '/'));
        }
    }
}
