/*
 * Loads, shows and saves the signed-in user's company, first name, last name and email. On
 * appearing, a logged-out user is sent to log in the first time and sent back on a later
 * appearance; a logged-in user's data is fetched on a background task and kept both as editable
 * input and as a baseline. On disappearing, the trimmed inputs are compared with that baseline and
 * an update is sent only when one differs, with the result reported by toast on the main thread.
 * The logout command hands straight to the authentication service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using IPress.Resources;
using IPress.Services;
using Xamarin.Forms;
using static IPress.Toast;

namespace IPress.ViewModels
{
    public class MyAccountViewModel : ToolInfoViewModelBase
    {
        /// <summary>
        /// Stays false until the first logged-out appearance asks for login, so a second logged-out
        /// appearance (for example after the login was dismissed) leaves the page instead of asking
        /// again.
        /// </summary>
        private bool _firstAppearance = false;
        private AuthenticationService _authService;
        private ApiCommunicationService _apiService;
        private string _email;

        /// <summary>
        /// Values exactly as fetched from the server; OnDisapppearing compares the inputs against
        /// them to decide whether anything must be saved.
        /// </summary>
        private string _preliminaryInputLastName;
        private string _preliminaryInputCompany;
        private string _preliminaryInputFirstName;

        /// <summary>
        /// Raw text bound to the UI; the public getters return it trimmed, with null read as empty.
        /// </summary>
        private string _inputFirstName;
        private string _inputLastName;
        private string _inputCompany;

        private readonly ICommand _logoutCommand;

        public MyAccountViewModel(AuthenticationService authService, ApiCommunicationService apiService, ToolCommunicationService toolService) : base(toolService)
        {
            _authService = authService;
            _apiService = apiService;
            _logoutCommand = new Command(LogOutCommand_Executed);
        }

        public string Email
        {
            get => _email;
            private set => Set(ref _email, value);
        }

        public string InputCompany
        {
            get
            {
                // Trimming happens on read, so "  Acme " is stored as typed but compared and sent
                // as "Acme".
                return (_inputCompany ?? string.Empty).Trim();
            }
            set => Set(ref _inputCompany, value);
        }

        public string InputFirstName
        {
            get
            {
                return (_inputFirstName ?? string.Empty).Trim();
            }
            set => Set(ref _inputFirstName, value);
        }

        public string InputLastName
        {
            get
            {
                return (_inputLastName ?? string.Empty).Trim();
            }
            set => Set(ref _inputLastName, value);
        }

        public ICommand LogOutCommand => _logoutCommand;

        public override void OnAppearing()
        {
            // No user data can be loaded without a login, so both branches return before the
            // fetch.
            if(!_authService.IsLoggedIn)
            {
                if (!_firstAppearance)
                {
                    _firstAppearance = true;
                    _authService.RequestLogIn();
                    return;
                }
                else
                {
                    GoBack();
                    return;
                }
            }

            base.OnAppearing();            
            
            // Set before the background task starts and cleared at its end, whichever result the
            // fetch had.
            IsLoading = true;

            Task.Run(async () =>
            {
                var userInfo = await _apiService.GetCurrentUserDataAsync();
                
                if (userInfo.Result == Models.HttpResult.Success)
                {
                    var user = userInfo.Content;
                    // Baseline and input get the same value, so leaving the page without edits
                    // finds no difference and sends nothing.
                    InputCompany = _preliminaryInputCompany = user.Company;
                    InputFirstName = _preliminaryInputFirstName = user.FirstName;
                    InputLastName = _preliminaryInputLastName = user.LastName;
                    Email = user.Email;                   
                }
                else if(userInfo.Result == Models.HttpResult.LoginRequested)
                {
                }
                else
                {
                    // On any other failure the user is told and the page is left, since there is
                    // no data to edit.
                    App.ShowDialog(DialogType.Information, Resources.Resources.ErrorContactingServer);
                    GoBack();
                }

                IsLoading = false;
            });
        }

        public override void OnDisapppearing()
        {
            // If we are not logged in, don't update anything
            if (!_authService.IsLoggedIn)
            {
                return;
            }

            // If nothing has changed, we don't need to update anything

            if ((_preliminaryInputCompany ?? string.Empty) == InputCompany
                && (_preliminaryInputFirstName ?? string.Empty) == InputFirstName
                && (_preliminaryInputLastName ?? string.Empty) == InputLastName)
            {
                return;
            }

            // Background flag rather than IsLoading, since the page is already being left while
            // the save runs.
            IsLoadingInBackground = true;
            
            Task.Run(async () =>
            {
                // Sends the trimmed values, the same ones just compared with the baseline.
                var updateResult = await _apiService.UpdateCurrentUserDataAsync(InputCompany, InputFirstName, InputLastName);

                // The flag reset and toast run on the UI thread, because this continuation runs on
                // a pool thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoadingInBackground = false;
                    if (updateResult.Result == Models.HttpResult.Success)
                    {
                        Toast.SendToast(Resources.Resources.SuccessMyAccountDataUpdated, ToastLongDuration);
                    }
                    else if(updateResult.Result == Models.HttpResult.LoginRequested)
                    {
                        // Do nothing
                    }
                    else
                    {
                        Toast.SendToast(Resources.Resources.ErrorCouldNotUpdateUserData, ToastLongDuration);
                    }
                });
            });            
        }

        private void LogOutCommand_Executed()
        {
            // Logout is handled entirely by the authentication service; this view model keeps no
            // state of its own for it.
            _authService.RequestLogOut();
        }        
    }
}
