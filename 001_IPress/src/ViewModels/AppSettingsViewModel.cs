/*
 * Exposes the app-wide settings page: the cultures and pressure units that can be chosen, the
 * current choices, the login state, and commands for changing language, unit and brand. All values
 * are read once in the constructor from the settings service, the authentication service and App,
 * and outside code can only read them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IPress.BaseFunction;
using IPress.Helpers;
using IPress.Models;
using IPress.Services;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public partial class AppSettingsViewModel : ToolInfoViewModelBase
    {
        readonly IEnumerable<System.Globalization.CultureInfo> languages;
        readonly IEnumerable<PressureUnit> pressureUnits;
        System.Globalization.CultureInfo selectedLanguage;
        PressureUnit selectedPressureUnit;
        bool isLoggedIn;
        string currentUserName;
        readonly ICommand languageChangedCommand;
        readonly ICommand pressureUnitChangedCommand;
        readonly ICommand changeBrandingCommand;

        public AppSettingsViewModel(SettingsService settingsService, AuthenticationService authService, ToolCommunicationService toolService)
            : base(toolService)
        {
            // Stored for use after construction; only the local copy below is read here.
            this.settingsService = settingsService;
            var settings = settingsService.GetSettings();
            languages = Constants.AvailableCultures;
            // Lists every PressureUnit member through Enum.GetValues, ordered by underlying value,
            // so a new enum member appears in PressureUnits without further changes.
            pressureUnits = System.Enum.GetValues(typeof(PressureUnit)).Cast<PressureUnit>();
            // The language comes from the culture the app is running with, while the unit comes
            // from the saved settings.
            SelectedLanguage = App.GetCurrentCulture();
            SelectedPressureUnit = settings.PressureUnit;
            // Login state and user name are snapshots, so a login or logout after construction is
            // not reflected here.
            IsLoggedIn = authService.IsLoggedIn;
            CurrentUserName = authService.CurrentUserName;
            languageChangedCommand = new Command(changeLanguage);
            pressureUnitChangedCommand = new Command(OnUnitChangeRequested);
            changeBrandingCommand = new Command(OnBrandChangeRequested);
        }

        public IEnumerable<System.Globalization.CultureInfo> Languages
        {
            get => languages;
        }

        public IEnumerable<PressureUnit> PressureUnits
        {
            get => pressureUnits;
        }

        public System.Globalization.CultureInfo SelectedLanguage
        {
            get => selectedLanguage;
            private set => Set(ref selectedLanguage, value);
        }

        public PressureUnit SelectedPressureUnit
        {
            get => selectedPressureUnit;
            private set => Set(ref selectedPressureUnit, value);
        }

        public bool IsLoggedIn
        {
            get => isLoggedIn;
            private set => Set(ref isLoggedIn, value);
        }

        public string CurrentUserName
        {
            get => currentUserName;
            private set => Set(ref currentUserName, value);
        }

        public ICommand ChangeLanguageCommand => languageChangedCommand;

        public ICommand ChangePressureUnitCommand => pressureUnitChangedCommand;

        public ICommand ChangeBrandingCommand => changeBrandingCommand;
    }
}
