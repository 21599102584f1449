// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a Xamarin.Forms application,
// which it starts, sends to sleep and resumes with the activity's lifecycle, as Xamarin.Forms does.

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application application;
        private bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Makes the application current and shows its main page.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            application.MainPage?.SendAppearing();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (application == null)
            {
                return;
            }

            if (started)
            {
                application.SendResume();
            }
            else
            {
                application.SendStart();
            }

            started = true;
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }
    }
}
