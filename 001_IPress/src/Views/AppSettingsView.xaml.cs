/*
 * Builds one button for each language and each pressure unit offered by the view model, and
 * highlights the button for the current selection. Each value is keyed to its button's Id, and the
 * highlight step looks that Id up among the layout's children. The constructor must create the
 * dictionaries, then add the buttons, then synchronize, because synchronizing reads both the
 * dictionaries and the buttons. After setup, selection changes raised by the view model repaint
 * the highlight on the main thread.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using IPress.Models;
using IPress.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSettingsView : ContentView
    {
        private AppSettingsViewModel VM;
        private Dictionary<CultureInfo, System.Guid> _languageButtons;
        private Dictionary<PressureUnit, System.Guid> _pressureUnitButtons;

        public AppSettingsView()
        {
            InitializeComponent();

            _languageButtons = new Dictionary<CultureInfo, System.Guid>();
            _pressureUnitButtons = new Dictionary<PressureUnit, System.Guid>();

            // The view model is read only after InitializeComponent, so it comes from whatever
            // binding context is set up at that point.
            VM = (AppSettingsViewModel)BindingContext;
            VM.PropertyChanged += VM_Settings_PropertyChanged;
            AddLanguageAndPressureUnitButtons(VM.Languages, VM.PressureUnits);
            SynchronizeLanguageButtons();
            SynchronizePressureUnitButtons();
        }

        void VM_Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedLanguage"))
            {
                // The view model may raise the event off the UI thread, so button colors are
                // changed only through the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SynchronizeLanguageButtons();
                });
            }
            else if (e.PropertyName.Equals("SelectedPressureUnit"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SynchronizePressureUnitButtons();
                });
            }
        }

        private void SynchronizeLanguageButtons()
        {
            // Every button is reset to gray first, so exactly one button is left highlighted after
            // the selected one is recolored.
            foreach (var child in StackLayout_Languages.Children)
            {
                ((Button)child).BackgroundColor = Color.FromRgb(210, 210, 210);
            }

            var guid = System.Guid.Empty;
            if (_languageButtons.ContainsKey(VM.SelectedLanguage))
            {
               guid = _languageButtons[VM.SelectedLanguage];
            }
            else
            {
                // If the selected culture has no button of its own, this falls back to the button
                // whose culture name equals the first two letters of the selected name. For
                // example, "fr-FR" matches a "fr" button, and Single throws unless exactly one
                // button matches.
                guid = _languageButtons.Single(b => b.Key.Name == VM.SelectedLanguage.Name.Substring(0, 2)).Value;
            }

            StackLayout_Languages.Children.Single(l => l.Id.Equals(guid)).BackgroundColor = (Color)Application.Current.Resources["LightShadowColor"];
        }

        private void SynchronizePressureUnitButtons()
        {
            foreach (var child in StackLayout_PressureUnits.Children)
            {
                ((Button)child).BackgroundColor = Color.FromRgb(210, 210, 210);
            }

            // Unlike the language lookup, there is no fallback here, so a unit without a button
            // throws KeyNotFoundException.
            var guid = _pressureUnitButtons[VM.SelectedPressureUnit];
            StackLayout_PressureUnits.Children.Single(l => l.Id.Equals(guid)).BackgroundColor = (Color)Application.Current.Resources["LightShadowColor"];
        }

        void AddLanguageAndPressureUnitButtons(IEnumerable<CultureInfo> languages, IEnumerable<PressureUnit> pressureUnits)
        {
            foreach (var language in languages)
            {
                var button = new Button()
                {
                    Text = language.NativeName.ToUpper(),
                    Command = VM.ChangeLanguageCommand,
                    CommandParameter = language,
                    Style = (Style)Application.Current.Resources["SettingsButtonStyle"]
                };
                StackLayout_Languages.Children.Add(button);
                // Dictionary.Add throws if the same language appears twice in the list.
                _languageButtons.Add(language, button.Id);
            }
            foreach (var unit in pressureUnits)
            {
                var button = new Button()
                {
                    Text = unit.ToString().ToUpper(),
                    Command = VM.ChangePressureUnitCommand,
                    CommandParameter = unit,
                    Style = (Style)Application.Current.Resources["SettingsButtonStyle"]
                };
                StackLayout_PressureUnits.Children.Add(button);
                _pressureUnitButtons.Add(unit, button.Id);
            }
        }
    }
}
