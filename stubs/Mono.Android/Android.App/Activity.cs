// Stand-in for Xamarin.Android's Android.App.Activity (Mono.Android): a screen of the app. Android (here DeviceScreen, for the
// host) calls its lifecycle; what it starts or asks for is handed to the host through DeviceScreen.
namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>True once the activity was finished (e.g. by the back button on its last page).</summary>
        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        public virtual void StartActivityForResult(Android.Content.Intent intent, int requestCode)
        {
            DeviceScreen.StartActivity(this, intent, requestCode);
        }
    }
}
