[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.InfoService))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// The app's version.
    /// </summary>
    public class InfoService : IInfoService
    {
        /// <summary>
        /// Three fields, major.minor.build, e.g. "2.4.1". Version.ToString(3) throws if the version
        /// has fewer fields.
        /// </summary>
        public string AppVersionName => typeof(InfoService).Assembly.GetName().Version.ToString(3);
    }
}
