/*
 * Collects registration data, shows the terms-of-use dialog and the privacy-policy page, and
 * registers and then logs in the user through AuthenticationService. OnAppearing goes back once a
 * login exists, switches history saving off, and fetches the privacy policy URL on a worker
 * thread. ShowPrivacyPolicyCommand later hands that URL to DataPrivacyView. RegisterCommand checks
 * consent, password length and required fields in that order. Only when all three pass does it
 * await registration, and only after a successful registration does it await a login with the same
 * email and password.
 */
using IPress.Services;
using IPress.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public partial class RegistrationViewModel : ViewModelBase
    {
        #region Private fields
        private readonly AuthenticationService _authService;

        /// <summary>
        /// Stays null until TryGetPrivacyPolicyUrlAsync succeeds. A privacy page opened before then
        /// receives a null string.
        /// </summary>
        private Uri _privacyPolicyUri;

        private string _company;
        private string _firstName;
        private string _lastName;
        private string _email;
        private string _password;

        private bool _isTermsOfUseDialogVisible;
        private string _termsOfUseAndDataPrivacyButtonText;
        private bool _confirmedTermsOfUse;
        private bool _confirmedDataPrivacyPolicy;
        private DateTime? _dateConfirmedDataPrivacyPolicy;

        private readonly ICommand _showPrivacyCommand;
        private readonly ICommand _showTermOfUseCommand;
        private readonly ICommand _acceptTermOfUseCommand;
        private readonly ICommand _declineTermOfUseCommand;
        private readonly ICommand _hideDialogCommand;
        private readonly ICommand _registerCommand;
        #endregion

        #region Constructor
        public RegistrationViewModel(AuthenticationService authService, SettingsService settingsService)
        {
            _authService = authService;

            // Starts with the not-yet-confirmed text; the AcceptsTermsOfUse setter switches it
            // later.
            TermsOfUseAndDataProtectionButtonText = Resources.Resources.TextConfirmTermsOfUse;

            _showPrivacyCommand = new Command(() =>
            {
                // Any exception from building the page or navigating to it is swallowed, so the
                // tap simply does nothing.
                try
                {
                    var page = new DataPrivacyView(_privacyPolicyUri?.ToString());
                    // History saving is switched on just before leaving for the privacy page, and
                    // OnAppearing switches it off again on return.
                    SetHistorySavingStatus(this, true);
                    Navigate(page);
                }
                catch (Exception)
                {
                }
            });

            _showTermOfUseCommand = new Command(() =>
            {
                try
                {
                    IsTermsOfUseDialogVisible = true;
                }
                catch (Exception)
                {
                }
            });

            _acceptTermOfUseCommand = new Command(() =>
            {
                OnTermsOfUseAccepted();
            });

            _declineTermOfUseCommand = new Command(() =>
            {
                OnTermsOfUseDeclined();
            });

            _hideDialogCommand = new Command(() =>
            {
                OnCloseTermsOfUseDialog();
            });

            _registerCommand = new Command(async () =>
            {
                // Consent is checked first, so missing consent is reported even when fields are
                // also empty.
                if (!_confirmedDataPrivacyPolicy || !_confirmedTermsOfUse)
                {
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorEnterAcceptTermsOfUseAndDataPrivacy);
                    return;
                }

                // Passwords shorter than 8 characters are rejected. A 7-character password shows
                // the too-short message, while an 8-character one moves on to the field check.
                if(string.IsNullOrWhiteSpace(InputPassword) || InputPassword.Length < 8)
                {
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorEnterPasswordTooShort);
                    return;
                }

                // All remaining fields must be non-blank; whitespace-only input counts as missing.
                if (!_confirmedDataPrivacyPolicy || !_confirmedTermsOfUse || string.IsNullOrWhiteSpace(InputFirstName) ||
                    string.IsNullOrWhiteSpace(InputLastName) || string.IsNullOrWhiteSpace(InputCompany) ||
                    string.IsNullOrWhiteSpace(InputEmail) || string.IsNullOrWhiteSpace(InputPassword))
                {
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorEnterInformation);
                    return;
                }

                IsLoading = true;
                var isRegisteredSuccessfully = await _authService.TryRegisterAsync(InputEmail, InputPassword, InputFirstName, InputLastName, InputCompany,
                   settingsService.GetSettings().LanguageKey.Substring(0, 2), false);

                if (isRegisteredSuccessfully)
                {
                    // Registration alone does not log the user in, so a login with the credentials
                    // just entered follows. If that login fails, the account has still been
                    // registered, but the page stays open and shows the login error.
                    var isLoggedInSuccessfully = await _authService.TryLoginAsync(InputEmail, InputPassword);
                    if (isLoggedInSuccessfully)
                    {
                        // IsLoading is reset in each branch before navigating or showing a dialog.
                        IsLoading = false;
                        GoBack();
                    }
                    else
                    {
                        IsLoading = false;
                        App.ShowDialog(DialogType.Information, Resources.Resources.ErrorLogin);
                    }
                }
                else
                {
                    IsLoading = false;
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorRegistration);
                }
            });
        }
        #endregion

        #region Public properties
        public string InputCompany
        {
            get => _company;
            set => Set(ref _company, value);
        }

        public string InputFirstName
        {
            get => _firstName;
            set => Set(ref _firstName, value);
        }

        public string InputLastName
        {
            get => _lastName;
            set => Set(ref _lastName, value);
        }

        public string InputEmail
        {
            get => _email;
            set => Set(ref _email, value);
        }

        public string InputPassword
        {
            get => _password;
            set => Set(ref _password, value);
        }

        public bool IsTermsOfUseDialogVisible
        {
            get => _isTermsOfUseDialogVisible;
            private set => Set(ref _isTermsOfUseDialogVisible, value);
        }

        public string TermsOfUseAndDataProtectionButtonText
        {
            get => _termsOfUseAndDataPrivacyButtonText;
            private set => Set(ref _termsOfUseAndDataPrivacyButtonText, value);
        }

        public bool AcceptsTermsOfUse
        {
            get => _confirmedTermsOfUse;
            private set
            {
                Set(ref _confirmedTermsOfUse, value);
                // Every change to the terms consent also swaps the button text between the
                // confirmed and the unconfirmed resource string.
                TermsOfUseAndDataProtectionButtonText = _confirmedTermsOfUse ? Resources.Resources.TextConfirmedTermsOfUse : Resources.Resources.TextConfirmTermsOfUse;
            }
        }

        public bool AcceptsPrivacyPolicy
        {
            get => _confirmedDataPrivacyPolicy;
            set => Set(ref _confirmedDataPrivacyPolicy, value);
        }

        public DateTime? PrivacyPolicyViewDate
        {
            get => _dateConfirmedDataPrivacyPolicy;
            private set => Set(ref _dateConfirmedDataPrivacyPolicy, value);
        }

        public ICommand ShowPrivacyPolicyCommand => _showPrivacyCommand;

        public ICommand ShowTermsOfUseCommand => _showTermOfUseCommand;

        public ICommand AcceptTermsOfUseCommand => _acceptTermOfUseCommand;

        public ICommand DeclineTermsOfUseCommand => _declineTermOfUseCommand;

        public ICommand HideDialogCommand => _hideDialogCommand;

        public ICommand RegisterCommand => _registerCommand;
        #endregion

        #region Public overridden methods
        public override void OnAppearing()
        {
            base.OnAppearing();

            //if registration is successful, go back automatically
            if (_authService.IsLoggedIn)
            {
                GoBack();
            }

            //history saving is triggered via (ViewModelBase).OnPropertyChanged and should not be saved as history
            SetHistorySavingStatus(this, false);

            // The fetch runs on a worker thread. If it fails, it shows a dialog and leaves the
            // page.
            Task.Run(() => TryGetPrivacyPolicyUrlAsync());
        }
        #endregion

        #region Private methods
        private async Task TryGetPrivacyPolicyUrlAsync()
        {
            try
            {
                // IsLoading is set inside the worker-thread call, so the page may briefly appear
                // without the loading state.
                IsLoading = true; //enable here to be able to show dialog immediatley after
                var privacyPolicyUrl = await _authService.GetPrivacyPolicyUrlAsync();
                // new Uri throws on a null or malformed string, which lands in the same catch as a
                // failed request and leads to the same dialog and GoBack.
                _privacyPolicyUri = new Uri(privacyPolicyUrl);
            }
            catch (Exception)
            {
                App.ShowDialog(DialogType.Information, Resources.Resources.ErrorContactingServer);
                GoBack();
            }

            // Reached after both success and the catch, so the loading state is cleared either
            // way.
            IsLoading = false;
        }
        #endregion
    }
}
