// Stand-in for Xamarin.Android's Android.Content.Context (Mono.Android): system services, packages, permissions, files, assets, starting activities.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";

        private static readonly PM.PackageManager packageManager = new PM.PackageManager();
        private static readonly Res.AssetManager assets = new Res.AssetManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only Bluetooth here, where Android also returns other services.
            return name == BluetoothService ? new Android.Bluetooth.BluetoothManager() : null;
        }

        public virtual PM.PackageManager PackageManager => packageManager;

        /// <summary>The package Xamarin.Android names after the head's assembly (no manifest sets another).</summary>
        public virtual string PackageName => "ipress.droid";

        public virtual Res.AssetManager Assets => assets;

        /// <summary>The app's private files: the folder <see cref="Android.App.DeviceScreen.FilesPath"/>, created when first asked for.</summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(System.IO.Directory.CreateDirectory(Android.App.DeviceScreen.FilesPath).FullName);

        public virtual PM.Permission CheckSelfPermission(string permission)
        {
            return Android.App.DeviceScreen.IsGranted(permission) ? PM.Permission.Granted : PM.Permission.Denied;
        }

        public virtual void StartActivity(Intent intent)
        {
            Android.App.DeviceScreen.StartActivity(this, intent, null);
        }
    }
}
