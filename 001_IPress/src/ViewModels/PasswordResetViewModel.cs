/*
 * Takes an email address and asks the authentication service to start a password reset, sending an
 * already logged-in user back when the page appears. The reset command trims and checks the
 * address, shows a loading state during the request, then either confirms and goes back or shows
 * an error and stays. The abort command just goes back.
 */
using IPress.Resources;
using IPress.Services;
using System;
using System.Net.Mail;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    public class PasswordResetViewModel : ViewModelBase
    {
        private AuthenticationService _authService;
        private string _inputEmail;
        private readonly ICommand _resetPasswordCommand;
        private readonly ICommand _abortCommand;

        public PasswordResetViewModel(AuthenticationService auth)
        {
            _authService = auth;
            _resetPasswordCommand = new Command(ResetPasswordCommand_ExecuteAsync);
            _abortCommand = new Command(AbortCommand_Executed);
        }

        /// <summary>
        /// Writes the field directly rather than through Set, so changes raise no PropertyChanged.
        /// </summary>
        public string InputEmail { get => _inputEmail; set => _inputEmail = value; }

        public ICommand ResetPasswordCommand => _resetPasswordCommand;

        public ICommand AbortCommand => _abortCommand;

        private bool IsValidEmailAddress(string emailaddress)
        {
            try
            {
                MailAddress m = new MailAddress(emailaddress);

                return m.Address.Equals(emailaddress);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            
            if(_authService.IsLoggedIn)
            {
                GoBack();
            }
        }

        private async void ResetPasswordCommand_ExecuteAsync()
        {
            // A null input stays null through ?. and is then caught by IsNullOrWhiteSpace before
            // validation.
            var inputEmail = InputEmail?.Trim();

            if(string.IsNullOrWhiteSpace(inputEmail) || !IsValidEmailAddress(inputEmail))
            {
                App.ShowDialog(DialogType.Information, Resources.Resources.ErrorEnterValidEmailAddress);
                return;
            }

            IsLoading = true;

            var success = await _authService.TryBeginResetPasswortAsync(inputEmail);

            if(success)
            {
                // IsLoading is cleared in both branches before the dialog, so the dialog never
                // appears over a loading state.
                IsLoading = false;
                App.ShowDialog(DialogType.Information, Resources.Resources.InfoPasswordResetRequested);
                GoBack();
            }
            else
            {
                IsLoading = false;
                App.ShowDialog(DialogType.Error, Resources.Resources.ErrorRequestingPasswordReset);
            }
        }

        private void AbortCommand_Executed()
        {
            GoBack();
        }
    }
}
