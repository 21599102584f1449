// Stand-in for Xamarin.Android's Android.App.ActivityAttribute (Mono.Android): the activity's manifest entry.
namespace Android.App
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : System.Attribute
    {
        public bool MainLauncher { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public string Theme { get; set; }
    }
}
