/*
 * Handles the settings commands: it switches the app culture, stores the chosen pressure unit
 * through SettingsService, and opens the brand selection page.
 */
using System.Globalization;
using IPress.Models;
using IPress.Services;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public partial class AppSettingsViewModel
    {
        readonly SettingsService settingsService;

        void changeLanguage(object parameter)
        {
            // The command parameter must be a CultureInfo, or the cast throws.
            var culture = (CultureInfo)parameter;
            App.SetCulture(culture);
            SelectedLanguage = culture;
        }

        void OnUnitChangeRequested(object parameter)
        {
            var unit = (PressureUnit)parameter;
            // This reads, changes and saves the whole settings object before the selection shown
            // on screen is updated.
            var settings = settingsService.GetSettings();
            settings.PressureUnit = unit;
            settingsService.SaveSettings(settings);
            SelectedPressureUnit = unit;
        }

        void OnBrandChangeRequested()
        {
            ((App)Application.Current).DisplayBrandSelectionPage();
        }
    }
}
