using IPress.Services;
using IPress.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPress.ViewModels
{
    /// <summary>
    /// Represents the ViewModel of the Login-page
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private AuthenticationService _auth;
        private string _inputEmail;
        private string _inputPassword;

        private readonly ICommand _loginCommand;
        private readonly ICommand _registerCommand;
        private readonly ICommand _resetPasswordCommand;

        /// <summary>
        /// Gets or sets the text of the email input
        /// </summary>
        public string InputEmail { get => _inputEmail; set => _inputEmail = value; }

        /// <summary>
        /// Gets or sets the text of the password input
        /// </summary>
        public string InputPassword { get => _inputPassword; set => _inputPassword = value; }

        /// <summary>
        /// Gets the command for trying to login the user
        /// </summary>
        public ICommand LoginCommand => _loginCommand;

        /// <summary>
        /// Gets the command for opening the registration view
        /// </summary>
        public ICommand RegisterCommand => _registerCommand;

        /// <summary>
        /// Gets the command for opening the passwordreset view
        /// </summary>
        public ICommand ResetPasswordCommand => _resetPasswordCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class
        /// </summary>
        public LoginViewModel(AuthenticationService auth)
            : base()
        {
            _auth = auth;

            // Commands are created once and never replaced, so bindings made against them stay
            // valid.
            _loginCommand = new Command(OnLogin);
            _registerCommand = new Command(OnRegister);
            _resetPasswordCommand = new Command(OnResetPassword);
        }

        /// <inheritdoc />
        public override void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance, not only the first, so an existing session closes this
            // page straight away.
            if (_auth.IsLoggedIn)
            {
                GoBack();
            }
        }

        private async void OnLogin()
        {
            // The loading state covers the whole login attempt and is cleared after either
            // outcome.
            IsLoading = true;
            // Both fields are passed as bound, so they may still be null if nothing was typed.
            var success = await _auth.TryLoginAsync(InputEmail, InputPassword);
            if (success)
            {
                GoBack();
            }
            else
            {
                // On failure the page stays open so the user can correct the input and try again.
                App.ShowDialog(DialogType.Information, Resources.Resources.ErrorLogin);
            }
            IsLoading = false;
        }

        private void OnRegister()
        {
            var view = new RegistrationView();
            Navigate(view, false);
        }

        private void OnResetPassword()
        {
            var view = new PasswordResetView();
            Navigate(view, false);
        }
    }
}
