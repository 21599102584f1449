/*
 * Registers the Android IFileHandling. It keeps files in the application context's files folder,
 * reading and writing them whole. PDFs are handed to other apps through a FileProvider content URI
 * that carries read permission, either to view them or to share them.
 */
using System.IO;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.FileHandling))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// The app's private files (the application context's files folder); PDFs are opened and shared through other apps.
    /// </summary>
    public class FileHandling : IFileHandling
    {
        public bool FileExists(string fileName)
        {
            // Every file name is resolved by GetPath relative to the files folder.
            return File.Exists(GetPath(fileName));
        }

        public byte[] ReadBinaryFile(string fileName)
        {
            return File.ReadAllBytes(GetPath(fileName));
        }

        public void WriteBinaryFile(string fileName, byte[] content)
        {
            File.WriteAllBytes(GetPath(fileName), content);
        }

        public string ReadFile(string fileName)
        {
            return File.ReadAllText(GetPath(fileName));
        }

        public void WriteFile(string fileName, string content)
        {
            File.WriteAllText(GetPath(fileName), content);
        }

        public void DeleteFile(string fileName)
        {
            File.Delete(GetPath(fileName));
        }

        public bool TryOpenPdf(string fileName)
        {
            // A missing file gives false before any viewer is asked to open it.
            if (!FileExists(fileName))
            {
                return false;
            }

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(GetUri(fileName), "application/pdf");
            // The viewer runs in another app and may read the content URI only through this grant.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            try
            {
                MainActivity.Instance.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // No installed app handles PDFs, so the caller learns that nothing opened.
                return false;
            }
            return true;
        }

        public void ShareFile(string fileName)
        {
            // Sends the file as a stream extra typed as a PDF, and the system lets the user pick
            // the receiving app.
            Intent intent = new Intent(Intent.ActionSend);
            intent.SetType("application/pdf");
            intent.PutExtra(Intent.ExtraStream, GetUri(fileName));
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            MainActivity.Instance.StartActivity(intent);
        }

        /// <summary>
        /// The content URI through which another app reads the file (the FileProvider of the manifest, res/xml/file_paths.xml).
        /// </summary>
        private static Android.Net.Uri GetUri(string fileName)
        {
            // The authority, the package name plus ".fileprovider", must match the provider
            // declared in the manifest, and the file must lie under a path that the provider
            // exposes, or GetUriForFile throws.
            return AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName + ".fileprovider", new Java.IO.File(GetPath(fileName)));
        }

        private static string GetPath(string fileName)
        {
            // Because Path.Combine is used, a rooted fileName replaces the files folder instead of
            // being appended to it.
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, fileName);
        }
    }
}
