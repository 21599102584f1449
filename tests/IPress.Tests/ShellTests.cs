/*
 * Exercises the app's shell through AppSession and reads LayoutPageViewModel.Instance.CurrentView
 * on the main thread to check which view is shown. The decommission notice is steered by writing
 * DecommissionPageDisplayTime into the saved settings. A time older than one display interval
 * makes Android's back from home show the notice, while a more recent one leads to the start view.
 * Tiles run their commands in the background, so most taps are followed by waiting for a marker
 * text on the rendered screen. One test instead launches the Android host as a separate process
 * under a German locale and inspects its output and settings file.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using IPress.Helpers;
using IPress.Models;
using IPress.Services;
using IPress.ViewModels;
using IPress.Views;
using Xamarin.Forms;
using Xunit;
using R = IPress.Resources.Resources;

namespace IPress.Tests
{
    /// <summary>The app's start and shell (001): brand selection, start view, decommission notice, home, menu, back, sleep and resume.</summary>
    public class ShellTests
    {
        /// <summary>
        /// The notice's display interval in milliseconds; tests place the last-shown time just
        /// inside or just outside it.
        /// </summary>
        static readonly long Day = AppDecommissionUtils.DECOMMISION_PAGE_DISPLAY_INTERVAL_MILLISECONDS;

        /// <summary>
        /// Unix milliseconds, the unit the tests subtract the interval from and store as the
        /// display time.
        /// </summary>
        static long Now => DateTimeOffset.Now.ToUnixTimeMilliseconds();

        /// <summary>
        /// View state belongs to the UI, so it is read on the main thread.
        /// </summary>
        static View CurrentView => AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.CurrentView);

        static Settings GetSettings() => AppSession.Phone.OnMainThread(() => App.Container.Resolve<SettingsService>().GetSettings());

        /// <summary>Sets when the decommission notice was last shown (through the app's settings).</summary>
        static void NoticeShownAt(long time) => AppSession.Phone.OnMainThread(() =>
        {
            // Saves through the settings service on the main thread, so the check made on the next
            // back or resume reads this time.
            var service = App.Container.Resolve<SettingsService>();
            var settings = service.GetSettings();
            settings.DecommissionPageDisplayTime = time;
            service.SaveSettings(settings);
        });

        /// <summary>Home, with the notice shown just now; then Android's back to the start view.</summary>
        static void StartView()
        {
            AppSession.Home();
            // Marking the notice as just shown keeps it from appearing, so back lands on the start
            // view.
            NoticeShownAt(Now);
            AppSession.Do("back");
            Assert.IsType<StartView>(CurrentView);
        }

        /// <summary>Taps the element with the text, then waits for the text to appear (tiles run their commands in the background).</summary>
        static string Tap(string text, string then)
        {
            AppSession.TapText(text);
            return AppSession.WaitFor(then);
        }

        static string OpenMenuItem(string item, string view)
        {
            // The menu button is addressed by its command name.
            Tap("ShowContextMenuCommand", item);
            return Tap(item, view + ":");
        }

        [Fact]
        public void ChoosingABrandAppliesItsDesignSavesItAndClosesThePage()
        {
            // Each brand comes with the tile image to tap and the header colour and logo file its
            // design must produce.
            foreach (var (brand, tile, color, logo) in new[]
            {
                (BrandDefinition.Milalio, "brand_milalio.png", "#2E8B57", "milalio_logo_image.png"),
                (BrandDefinition.Zenmebex, "brand_zenmebex.png", "#0057A0", "zenmebex_logo_image.png")
            })
            {
                AppSession.Home();
                // Keeps the notice from interfering while the brand pages are opened.
                NoticeShownAt(Now);
                OpenMenuItem(R.AppConfiguration, "AppSettingsView");
                Assert.Contains("BrandSelectorView:", AppSession.TapText(R.ChangeAppDesign));

                // Choosing a tile closes the selection page, so the screen returns to the layout
                // page with the start view.
                var screen = Tap(tile, "StartView:");

                Assert.StartsWith("LayoutPage:", screen);
                Assert.Equal(brand.BrandName, GetSettings().BrandName);
                var header = AppSession.Phone.OnMainThread(() =>
                {
                    // The header is taken as the first child of the main page's root grid; if that
                    // layout changes, the casts throw and the test fails.
                    var grid = (Grid)((Grid)((ContentPage)Application.Current.MainPage).Content).Children[0];
                    // Single requires exactly one image in the header; its source is compared as a
                    // string with the logo file name.
                    return (grid.BackgroundColor, grid.Children.OfType<Image>().Single().Source?.ToString());
                });
                Assert.Equal(Color.FromHex(color), header.BackgroundColor);
                Assert.Equal(logo, header.Item2);
            }
        }

        [Fact]
        public void TheStartViewContinuesToHome()
        {
            StartView();

            var screen = AppSession.TapText(R.Start);

            Assert.IsType<MainView>(CurrentView);
            Assert.Contains("MainView:", screen);
        }

        [Fact]
        public void TheDecommissionNoticeOffersTheBrandsLinkAppAndNotNowGoesBack()
        {
            AppSession.Home();
            // One second past the interval, so the notice is due on the next back.
            NoticeShownAt(Now - Day - 1000);

            var screen = AppSession.Do("back");

            Assert.Contains("AppDecommissionView:", screen);
            bool zenmebex = GetSettings().BrandName == BrandDefinition.Zenmebex.BrandName;
            Assert.Contains(zenmebex ? R.DecommissionNoticeTextZenmebex : R.DecommissionNoticeTextMilalio, screen);
            // Showing the notice stores a new display time; anything within the last minute counts
            // as just now.
            Assert.True(GetSettings().DecommissionPageDisplayTime > Now - 60000);
            screen = AppSession.TapText(zenmebex ? R.ButtonInstallZenmebexLink : R.ButtonInstallMilalioLink);
            Assert.StartsWith("opened: android.intent.action.VIEW market://details?id=" +
                (zenmebex ? AppDecommissionUtils.ZENMEBEX_LINK_PACKAGE_NAME : AppDecommissionUtils.MILALIO_LINK_PACKAGE_NAME), screen);
            // Dismisses what the opened link left on screen before "not now" is tapped.
            AppSession.Do("ok");
            AppSession.TapText(R.ButtonInstallLinkNotNow);
            Assert.IsType<StartView>(CurrentView);
        }

        [Fact]
        public void TheNoticeIsNotShownAgainWithinADay()
        {
            AppSession.Home();
            // A minute inside the interval, so back from home goes straight to the start view
            // without the notice.
            NoticeShownAt(Now - Day + 60000);

            var screen = AppSession.Do("back");

            Assert.IsType<StartView>(CurrentView);
            Assert.DoesNotContain("AppDecommissionView", screen);
        }

        [Fact]
        public void TheHomeTilesReachTheirViewsAndShowWhetherAToolIsConnected()
        {
            var screen = AppSession.Home();
            // Starts disconnected: if a tool is still connected from an earlier test, it is
            // disconnected and the test waits for the connect button.
            if (screen.Contains(R.ButtonDisconnect.ToUpperInvariant()))
                Tap(R.ButtonDisconnect, "] " + R.ButtonConnect);

            Tap(R.ButtonConnect, "DiscoverToolsView:");
            // Taps the hide-help command before looking for tools.
            AppSession.TapText("HideHelpCommand");
            var tool = Android.Host.Phone.Tools[0];
            // Re-renders for up to ten seconds until the first host tool's serial appears,
            // answering yes to any request shown meanwhile.
            for (var end = DateTime.UtcNow.AddSeconds(10); !AppSession.Phone.Render().Contains(tool.Serial) && DateTime.UtcNow < end; Thread.Sleep(100))
                if (AppSession.Phone.Screen.StartsWith("request:"))
                    AppSession.Do("yes");
            // Once connected, the home screen shows the tool's type next to a disconnect button.
            Tap(tool.Serial, tool.Type + " " + R.ButtonDisconnect);
            Assert.IsType<MainView>(CurrentView);

            Tap(R.ToolInformation, "ToolInformationView:");
            AppSession.Do("back");
            Tap(R.ToolConfiguration, "ToolSettingsView:");
            AppSession.Do("back");
            // Projects need a login, so the expected view depends on whether the user is logged
            // in.
            Tap(R.ManageProjects, AppSession.Phone.OnMainThread(() => App.Container.Resolve<AuthenticationService>().IsLoggedIn) ? "ProjectsView:" : "LoginView:");
            AppSession.Do("back");
            // Disconnecting must bring back the connect button and remove every disconnect label
            // from home.
            screen = Tap(R.ButtonDisconnect, "] " + R.ButtonConnect);

            Assert.IsType<MainView>(CurrentView);
            Assert.DoesNotContain(R.ButtonDisconnect.ToUpperInvariant(), screen);
        }

        [Fact]
        public void ATileRunsItsCommandOnTheMainThread()
        {
            // Receives Device.IsInvokeRequired as seen inside the command, so false means the
            // command ran on the main thread.
            var ranOffTheMainThread = new TaskCompletionSource<bool>();
            AppSession.Phone.OnMainThread(() =>
            {
                var tile = new IPress.Controls.TouchableContentView { Command = new Command(() => ranOffTheMainThread.TrySetResult(Device.IsInvokeRequired)) };
                // Touch down and touch up together trigger the tile's command; TouchDown's
                // returned task is not awaited.
                _ = tile.TouchDown();
                tile.TouchUp();
            });

            // Waits up to two seconds, because the command may be dispatched after this call
            // returns.
            Assert.True(ranOffTheMainThread.Task.Wait(2000), "The tile's command did not run.");
            Assert.False(ranOffTheMainThread.Task.Result);
        }

        [Fact]
        public void TheMenuOpensAppSettingsDataPrivacyImprintAndMyAccount()
        {
            AppSession.Home();
            OpenMenuItem(R.AppConfiguration, "AppSettingsView");
            AppSession.Do("back");
            // The privacy view must show the address of the API the phone uses, with any trailing
            // slash removed.
            Assert.Contains(AppSession.Phone.Api.Address.TrimEnd('/'), OpenMenuItem(R.HeadingDataPrivacy, "DataPrivacyView"));
            AppSession.Do("back");
            OpenMenuItem(R.Impressum, "AppImpressView");
            AppSession.Do("back");
            bool loggedIn = AppSession.Phone.OnMainThread(() => App.Container.Resolve<AuthenticationService>().IsLoggedIn);
            OpenMenuItem(R.LabelMyAccount, loggedIn ? "MyAccountView" : "LoginView");
            AppSession.Do("back");

            Assert.IsType<MainView>(CurrentView);
        }

        [Fact]
        public void TheLoadingIndicatorCoversTheViewWhileTheViewModelsLoad()
        {
            AppSession.Home();

            // Sets IsLoading directly and renders between the two changes, so the busy overlay is
            // seen without a real load.
            AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.IsLoading = true);
            var loading = AppSession.Phone.Render();
            AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.IsLoading = false);

            Assert.Contains("(busy)", loading);
            Assert.DoesNotContain("(busy)", AppSession.Phone.Render());
        }

        [Fact]
        public void BackGoesToThePreviousViewAndAndroidsBackAtTheRootClosesTheAppWhichOpensAgainInItsDesign()
        {
            AppSession.Home();
            NoticeShownAt(Now);
            OpenMenuItem(R.Impressum, "AppImpressView");

            // The back command returns from the imprint to home; Android's back then goes from
            // home to the start view, and once more closes the app.
            Tap("GoBackCommand", "MainView:");
            AppSession.Do("back");
            Assert.IsType<StartView>(CurrentView);
            var screen = AppSession.Do("back");

            Assert.StartsWith("(IPress was closed", screen);
            Assert.Contains("StartView:", AppSession.Do("resume"));
            AppSession.TapText(R.Start);
            Assert.Equal(Color.White, AppSession.Phone.OnMainThread(() => LayoutPageViewModel.Instance.CurrentView.BackgroundColor)); // the brand's design again
        }

        [Fact]
        public void SleepAndResumeReachTheCurrentViewModel()
        {
            StartView();
            // Makes the notice due only after the start view is shown, so only the resume can
            // bring it up.
            NoticeShownAt(Now - Day - 1000);

            // Sleep then resume must reach the current view model, which decides to show the
            // notice.
            AppSession.Do("sleep");
            var screen = AppSession.Do("resume");

            Assert.Contains("AppDecommissionView:", screen);
            AppSession.TapText(R.ButtonInstallLinkNotNow);
            Assert.IsType<StartView>(CurrentView);
        }

        [Fact]
        public async Task AGermanDeviceGetsTheZenmebexBrandPreset()
        {
            // A fresh directory gives the host process empty app files, so it starts as on a new
            // install and picks a brand preset.
            var files = Path.Combine(Path.GetTempPath(), "IPress.Tests", Guid.NewGuid().ToString("N"));
            // Uses the dotnet host running the tests when the variable is set, else dotnet on the
            // path.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Android.Host.dll"));
            // German locale variables make the host's culture German.
            start.Environment["LANG"] = start.Environment["LC_ALL"] = "de_DE.UTF-8";
            start.Environment["IPRESS_FILES_DIR"] = files;

            using (var host = Process.Start(start))
            {
                // Scripted answers for the host's prompts followed by quit; closing the input ends
                // the script.
                host.StandardInput.Write("ok\nyes\nok\nyes\nquit\n");
                host.StandardInput.Close();
                // Fails if the host does not finish its output within one minute.
                var output = await host.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(1));
                await host.WaitForExitAsync();

                // The German location-access text proves the start ran in German.
                Assert.Contains(R.ResourceManager.GetString(nameof(R.LocationAccessNeeded), new CultureInfo("de")), output);
                Assert.Contains("BrandSelectorView:", output);
            }
            // The preset is checked in the settings file the host wrote to its files directory.
            Assert.Contains("<BrandName>Zenmebex</BrandName>", File.ReadAllText(Path.Combine(files, App.SETTINGS_FILE_NAME)));
        }
    }
}
