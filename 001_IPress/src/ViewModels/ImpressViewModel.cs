using IPress.Models;
using IPress.Services;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// Provides information about the app.
    /// </summary>
    public class ImpressViewModel : ViewModelBase
    {
        readonly string version;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IPress.ViewModels.ImpressViewModel" />
        /// class.
        /// </summary>
        public ImpressViewModel()
        {
            // Get returns null when no platform registers IInfoService, so the next line would
            // throw.
            var infoService = DependencyService.Get<IInfoService>();
            version = string.Format(Resources.Resources.AppVersion, infoService.AppVersionName);
        }

        /// <summary>
        /// Formatted once at construction, so the value never changes.
        /// </summary>
        public string Version => version;
    }
}
