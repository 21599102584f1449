/*
 * Drives the app's account screens through AppSession by tapping texts and typing into labelled
 * fields. It then checks the result on the rendered screen, in the services resolved from
 * App.Container, and in the settings the app saved. All tests use one static AppSession, so each
 * one first puts it in a known state with EnsureLoggedIn or LoggedOutAtLogIn. Tokens are made
 * invalid from the server side through AppSession.Phone.Api.ExpireTokens, which sends the app's
 * calls down its refresh and log-in branches without waiting an hour for real expiry.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Autofac;
using IPress.Models;
using IPress.Services;
using Xunit;
using R = IPress.Resources.Resources;

namespace IPress.Tests
{
    /// <summary>The account jobs (log in, register, password reset, my account, data privacy, token refresh, firmware check)
    /// through the app's screens, then the branches of its HTTP layer, against the API stand-in the session started.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Resolved again on every access rather than kept in a field, so each use gets what the
        /// container gives at that moment.
        /// </summary>
        static AuthenticationService Auth => App.Container.Resolve<AuthenticationService>();

        static ApiCommunicationService Api => App.Container.Resolve<ApiCommunicationService>();

        /// <summary>The settings as the app reads them at its next start.</summary>
        static Settings SavedSettings => new SettingsService().GetSettings();

        /// <summary>Taps the element with the text, then waits for the text to appear (tiles and log-ins run in the background).</summary>
        static string Tap(string text, string then)
        {
            AppSession.TapText(text);
            return AppSession.WaitFor(then);
        }

        /// <summary>From home, opens the layout menu and taps its item; waits for the text.</summary>
        static string Menu(string item, string then)
        {
            AppSession.Home();
            // The menu button is found by its command text, and waiting for the item text makes
            // sure the menu is open before the item is tapped.
            Tap("ShowContextMenuCommand", item);
            return Tap(item, then);
        }

        /// <summary>Logs the app out (as My account's button does) and opens the log-in view.</summary>
        static string LoggedOutAtLogIn()
        {
            AppSession.EnsureLoggedIn();
            // After the log-out, My account can only open as the log-in view, and waiting for
            // "LoginView:" confirms that.
            AppSession.Phone.OnMainThread(() => Auth.RequestLogOut());
            return Menu(R.LabelMyAccount, "LoginView:");
        }

        /// <summary>Runs the app's call on its main thread (where the log-in view it may open belongs) and waits for the result.</summary>
        static T OnMainThread<T>(Func<Task<T>> call) => AppSession.Phone.OnMainThread(call).GetAwaiter().GetResult();

        /// <summary>Another AuthenticationService started from the same settings refreshes the token: the server forgets the one the app holds.</summary>
        static void ForgetTheAppsToken()
        {
            // Every token is marked expired but kept, so the next call gets 401 and the refresh
            // still accepts the saved token. The server then removes that token, which leaves the
            // token the app holds in memory unknown for any later refresh.
            AppSession.Phone.Api.ExpireTokens();
            // Unauthorized shows that this separate service refreshed once and did not retry the
            // failed call.
            Assert.Equal(HttpResult.Unauthorized, new ApiCommunicationService(new AuthenticationService(new SettingsService())).GetCurrentUserDataAsync().GetAwaiter().GetResult().Result);
        }

        [Fact]
        public async Task LogIn_AnEmptyFieldOrAWrongPasswordShowsTheError_ThenTheUserStaysLoggedInAcrossStarts()
        {
            LoggedOutAtLogIn();
            // With both fields empty the app shows ErrorLogin. "ok" closes the dialog before the
            // next input.
            Tap(R.ButtonLogin, R.ErrorLogin);
            AppSession.Do("ok");
            AppSession.TypeInto(R.LabelEmail, AppSession.UserEmail);
            AppSession.TypeInto(R.LabelPassword, "wrong-password");
            Tap(R.ButtonLogin, R.ErrorLogin);
            AppSession.Do("ok");
            AppSession.TypeInto(R.LabelPassword, AppSession.UserPassword);
            Tap(R.ButtonLogin, "MainView:");

            // A new AuthenticationService built from saved settings only reads what the next app
            // start would read, so it proves the log-in was persisted.
            var nextStart = new AuthenticationService(new SettingsService());
            Assert.True(nextStart.IsLoggedIn);
            Assert.Equal(AppSession.UserEmail, nextStart.CurrentUserName);
            Assert.Equal(AppSession.UserEmail, (await new ApiCommunicationService(nextStart).GetCurrentUserDataAsync()).Content.Email);
        }

        [Fact]
        public void Register_ChecksConsentsPasswordAndFields_ThenTheNewUserIsLoggedIn()
        {
            LoggedOutAtLogIn();
            Tap(R.ButtonRegister, "RegistrationView:");
            // Registering before either consent is given shows the consent error. Privacy is a
            // checkbox that turns into "[x]". Terms of use open a view that needs Agree.
            Tap(R.ButtonRegister, R.ErrorEnterAcceptTermsOfUseAndDataPrivacy);
            AppSession.Do("ok");
            Tap(R.TextConfirmedPrivacyPolicy, "[x] " + R.TextConfirmedPrivacyPolicy);
            Tap(R.TextConfirmTermsOfUse, R.ButtonAgree);
            Tap(R.ButtonAgree, "[x] " + R.TextConfirmedTermsOfUse);
            AppSession.TypeInto(R.LabelPassword, "short");
            // "short" has 5 characters and gives the too-short error. "long-enough" passes that
            // check but then fails on the empty name and company fields.
            Tap(R.ButtonRegister, R.ErrorEnterPasswordTooShort);
            AppSession.Do("ok");
            AppSession.TypeInto(R.LabelPassword, "long-enough");
            Tap(R.ButtonRegister, R.ErrorEnterInformation);
            AppSession.Do("ok");
            var email = $"new-{Guid.NewGuid():N}@example.com";
            AppSession.TypeInto(R.LabelCompany, "Pipes Ltd");
            AppSession.TypeInto(R.LabelFirstName, "Nia");
            AppSession.TypeInto(R.LabelLastName, "Newman");
            AppSession.TypeInto(R.LabelEmail, email);
            // The privacy link opens the server address plus "privacy". Waiting for the email
            // after going back checks that the typed fields were kept.
            Tap(R.LabelShowPrivacyPolicy, AppSession.Phone.Api.Address + "privacy");
            AppSession.Do("back");
            AppSession.WaitFor(email);
            Tap(R.ButtonRegister, "MainView:");
            Assert.True(Auth.IsLoggedIn);
            Assert.Equal(email, Auth.CurrentUserName);
        }

        [Fact]
        public void PasswordReset_AnInvalidAddressIsRefused_AValidOneIsSent()
        {
            LoggedOutAtLogIn();
            Tap(R.LabelForgotPassword, "PasswordResetView:");
            // An address with no '@' is refused by the app before any request is sent.
            AppSession.TypeInto(R.LabelEmail, "tester.example.com");
            Tap(R.ButtonResetPassword, R.ErrorEnterValidEmailAddress);
            AppSession.Do("ok");
            AppSession.TypeInto(R.LabelEmail, AppSession.UserEmail);
            Tap(R.ButtonResetPassword, R.InfoPasswordResetRequested);
            AppSession.Do("ok");
        }

        [Fact]
        public async Task MyAccount_ShowsTheUsersData_SavesAChangeWhenLeaving_LogsOut()
        {
            AppSession.EnsureLoggedIn();
            Menu(R.LabelMyAccount, AppSession.UserEmail);
            var company = "Company " + Guid.NewGuid().ToString("N").Substring(0, 6);
            AppSession.TypeInto(R.LabelCompany, company);
            AppSession.Do("back");
            // The save on leaving runs in the background, so the data is polled up to 50 times at
            // 100 ms, about 5 seconds.
            for (int i = 0; i < 50 && (await Api.GetCurrentUserDataAsync()).Content.Company != company; i++)
                await Task.Delay(100);
            Assert.Equal(company, (await Api.GetCurrentUserDataAsync()).Content.Company);
            Menu(R.LabelMyAccount, company);
            Tap(R.ButtonLogOut, "StartView:");
            Assert.False(Auth.IsLoggedIn);
            // Logging out also clears the stored token, not only the in-memory state.
            Assert.Null(SavedSettings.Auth);
        }

        [Fact]
        public async Task MyAccount_LeftBeforeItsDataLoaded_SendsNoUpdate()
        {
            AppSession.EnsureLoggedIn();
            AppSession.Phone.Render();

            AppSession.Phone.OnMainThread(() =>
            {
                var myAccount = App.Container.Resolve<ViewModels.MyAccountViewModel>();
                // Appearing and disappearing at once means leaving before the user data has
                // arrived. After a 1-second wait, the absence of any toast shows that no update
                // was sent.
                myAccount.OnAppearing();
                myAccount.OnDisapppearing();
            });
            await Task.Delay(1000);

            Assert.DoesNotContain("toast:", AppSession.Phone.Render()); // neither saved nor refused: nothing was sent
        }

        [Fact]
        public void Token_AnExpiredOneIsRefreshed_AnUnknownOneAsksForLogIn()
        {
            AppSession.EnsureLoggedIn();
            var token = SavedSettings.Auth;
            AppSession.Phone.Api.ExpireTokens();
            // The expired token makes this call fail with the server error shown. The app
            // refreshes in the background, so it stays logged in with a different saved token.
            Menu(R.LabelMyAccount, R.ErrorContactingServer);
            AppSession.Do("ok");
            Assert.True(Auth.IsLoggedIn);
            Assert.NotEqual(token, SavedSettings.Auth);
            Menu(R.LabelMyAccount, AppSession.UserEmail);

            ForgetTheAppsToken();
            // After the server has forgotten the token, the refresh fails and My account opens as
            // the log-in view.
            Menu(R.LabelMyAccount, "LoginView:");
            Assert.False(Auth.IsLoggedIn);
        }

        [Fact]
        public void ToolInformation_ShowsTheSeriesLatestFirmwareWhenItIsNewerThanTheTools()
        {
            AppSession.EnsureLoggedIn();
            // The tool reports firmware 2.4.17, and the ZC series lists 2.5.0 as its latest.
            // Because that is newer, the screen shows both versions.
            AppSession.ConnectTool("ZC100101");
            var screen = Tap(R.ToolInformation, "2.5.0");
            Assert.Contains(R.LabelFirmwareVersion + " | 2.4.17", screen);
            Assert.Contains(" | 2.5.0", screen);
        }

        [Fact]
        public void Http401_RefreshesTheTokenAndReturnsUnauthorized_TheNextCallSucceeds()
        {
            AppSession.EnsureLoggedIn();
            AppSession.Phone.Api.ExpireTokens();
            // Run on the main thread because a failed refresh could open the log-in view. Here the
            // refresh succeeds, but the first call still returns Unauthorized.
            var first = OnMainThread(() => Api.UpdateCurrentUserDataAsync("ACME", "Tess", "Tester"));
            Assert.Equal(HttpResult.Unauthorized, first.Result);
            Assert.Equal(HttpStatusCode.Unauthorized, first.StatusCode);
            // The repeated call carries the refreshed token and succeeds.
            Assert.Equal(HttpResult.Success, OnMainThread(() => Api.UpdateCurrentUserDataAsync("ACME", "Tess", "Tester")).Result);
        }

        [Fact]
        public void Http401_WhenTheRefreshFails_LogsOutAndAsksForLogIn()
        {
            AppSession.EnsureLoggedIn();
            AppSession.Home();
            ForgetTheAppsToken();
            int requested = 0;
            // Counts LogInRequested events. It is removed in finally so that later tests do not
            // add to it.
            EventHandler counter = (s, e) => requested++;
            Auth.LogInRequested += counter;
            try
            {
                // The refresh is refused, so the call ends as LoginRequested and the app logs out
                // and shows the log-in view.
                Assert.Equal(HttpResult.LoginRequested, OnMainThread(() => Api.AddProjectAsync("Refused", null)).Result);
            }
            finally
            {
                Auth.LogInRequested -= counter;
            }
            Assert.Equal(1, requested);
            Assert.False(Auth.IsLoggedIn);
            Assert.Null(SavedSettings.Auth);
            Assert.Contains("LoginView:", AppSession.Phone.Render());
        }

        [Fact]
        public void HttpFailedCall_ReturnsFailedWithTheStatus_AndKeepsTheUserLoggedIn()
        {
            AppSession.EnsureLoggedIn();
            // No project ever gets int.MaxValue as its id, so the server answers 404. The app
            // passes that status through as Failed and does not log the user out.
            var result = OnMainThread(() => Api.DeleteProjectAsync(int.MaxValue));
            Assert.Equal(HttpResult.Failed, result.Result);
            Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
            Assert.True(Auth.IsLoggedIn);
        }
    }
}
