// Stand-in for Android's system UI and launcher (no Android type of this name), handed to the host. Android's dialogs,
// permission requests, started activities and toasts go to DeviceScreen.Host on the main thread (Xamarin.Forms' queue);
// the host answers through Press/Cancel on the dialog, AnswerPermissions and SetActivityResult, and drives the activity's
// lifecycle through Launch, Sleep and Resume as Android does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.App
{
    /// <summary>What the host implements: it shows each call and later answers it.</summary>
    public interface IDeviceScreen
    {
        /// <summary>Show the dialog; answer with <see cref="AlertDialog.Press"/> or <see cref="AlertDialog.Cancel"/>.</summary>
        void ShowDialog(AlertDialog dialog);

        /// <summary>Ask the user for the permissions; answer with <see cref="DeviceScreen.AnswerPermissions"/>.</summary>
        void RequestPermissions(Activity activity, string[] permissions, int requestCode);

        /// <summary>Start (show) the activity the intent names; when requestCode has a value, answer with <see cref="DeviceScreen.SetActivityResult"/>.</summary>
        void StartActivity(Android.Content.Context context, Android.Content.Intent intent, int? requestCode);

        void ShowToast(string text);
    }

    public static class DeviceScreen
    {
        private static readonly HashSet<string> grantedPermissions = new HashSet<string>();

        /// <summary>The host's screen; null drops what would be shown.</summary>
        public static IDeviceScreen Host { get; set; }

        /// <summary>The folder of the app's private files (Context.FilesDir): the env var IPRESS_FILES_DIR, or a temp folder.</summary>
        public static string FilesPath { get; set; } = Environment.GetEnvironmentVariable("IPRESS_FILES_DIR") ?? Path.Combine(Path.GetTempPath(), "IPress", "files");

        /// <summary>Starts the activity as Android's launcher does (OnCreate, OnStart, OnResume), on the calling (main) thread.</summary>
        public static void Launch(Activity activity)
        {
            SynchronizationContext.SetSynchronizationContext(Xamarin.Forms.Device.MainThreadContext);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
        }

        /// <summary>The app goes to the background (OnStop).</summary>
        public static void Sleep(Activity activity)
        {
            // Android calls OnPause before OnStop when the app goes to the background; this stub
            // calls only OnStop.
            activity.OnStop();
        }

        /// <summary>The app comes back to the foreground (OnStart, OnResume).</summary>
        public static void Resume(Activity activity)
        {
            // Android calls OnRestart before OnStart when a stopped activity comes back; this stub
            // skips it.
            activity.OnStart();
            activity.OnResume();
        }

        /// <summary>The user's answer to a permission request: recorded, then passed to the activity's OnRequestPermissionsResult.</summary>
        public static void AnswerPermissions(Activity activity, int requestCode, string[] permissions, bool granted)
        {
            if (granted)
            {
                lock (grantedPermissions)
                {
                    grantedPermissions.UnionWith(permissions);
                }
            }

            var results = new Android.Content.PM.Permission[permissions.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = granted ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
            }

            activity.OnRequestPermissionsResult(requestCode, permissions, results);
        }

        /// <summary>The started activity ended: passed to the starting activity's OnActivityResult.</summary>
        public static void SetActivityResult(Activity activity, int requestCode, Result result, Android.Content.Intent data)
        {
            activity.OnActivityResult(requestCode, result, data);
        }

        /// <summary>Whether the user granted the permission (fine location brings coarse location with it, as on Android).</summary>
        public static bool IsGranted(string permission)
        {
            lock (grantedPermissions)
            {
                return grantedPermissions.Contains(permission)
                    || permission == Android.Manifest.Permission.AccessCoarseLocation && grantedPermissions.Contains(Android.Manifest.Permission.AccessFineLocation);
            }
        }

        internal static void ShowDialog(AlertDialog dialog)
        {
            Post(host => host.ShowDialog(dialog));
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Post(host => host.RequestPermissions(activity, permissions, requestCode));
        }

        internal static void StartActivity(Android.Content.Context context, Android.Content.Intent intent, int? requestCode)
        {
            var uri = (intent.Data ?? intent.GetParcelableExtra(Android.Content.Intent.ExtraStream))?.ToString();
            // Android throws this only for apps targeting API 24 or later; this stub checks the
            // device's SdkInt instead.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N && uri != null && uri.StartsWith("file://"))
                throw new Android.OS.FileUriExposedException(uri + " exposed beyond app through Intent");
            Post(host => host.StartActivity(context, intent, requestCode));
        }

        internal static void ShowToast(string text)
        {
            Post(host => host.ShowToast(text));
        }

        private static void Post(Action<IDeviceScreen> call)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                IDeviceScreen host = Host;
                if (host != null)
                {
                    call(host);
                }
            });
        }
    }
}
