/*
 * Lets the user pick one of two brand designs. Either command applies the branding at once, stores
 * the brand name in settings and closes the selector.
 */
using IPress.Models;
using IPress.Services;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// ViewModel for the BrandSelectorView
    /// </summary>
    public class BrandSelectorViewModel : ViewModelBase
    {
        private SettingsService settingsService;

        readonly ICommand zenmebexBrandCommand;
        readonly ICommand milalioBrandCommand;

        public BrandSelectorViewModel(SettingsService settingsService)
        {
            this.settingsService = settingsService;
            zenmebexBrandCommand = new Command(OnZenmebexDesignClick);
            milalioBrandCommand = new Command(OnMilalioDesignClick);
        }

        /// <summary>
        /// Gets the change to Zenmebex design command.
        /// </summary>
        public ICommand SetZenmebexDesignCommand => zenmebexBrandCommand;

        /// <summary>
        /// Gets the change to Milalio design command.
        /// </summary>
        public ICommand SetMilalioDesignCommand => milalioBrandCommand;

        private void OnMilalioDesignClick()
        {
            OnDesignChanged(BrandDefinition.Milalio);
        }

        private void OnZenmebexDesignClick()
        {
            OnDesignChanged(BrandDefinition.Zenmebex);
        }

        private void OnDesignChanged(BrandDefinition brand)
        {
            // Applies the branding, persists it, returns to the root page and then pops the modal.
            // The pop is started without being awaited, so this method returns before the modal is
            // gone.
            App.ApplyBranding(brand);
            saveBrand(brand);
            GoBackToRoot();
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void saveBrand(BrandDefinition brand)
        {
            // Reads the full settings object, changes only BrandName and saves it back, so other
            // stored settings keep their values.
            var settings = settingsService.GetSettings();
            settings.BrandName = brand.BrandName;
            settingsService.SaveSettings(settings);
        }
    }
}
