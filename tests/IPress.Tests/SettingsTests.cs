/*
 * Drives the app's menu through the shared AppSession. It opens the settings and imprint views by
 * their menu texts, taps choices, and checks both the rendered screen text and the settings read
 * back from SettingsService in the container. Tests that change the language or pressure unit call
 * Restore in a finally block to go back to English and bar, so later tests that compare against
 * English resource strings still match. One test checks the Android head's exception log by
 * leaving a faulted task unobserved and forcing a collection. Another saves a language with no
 * resources and restarts the app to see the fallback.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using IPress.Models;
using IPress.Services;
using IPress.ViewModels;
using PressTool;
using Xamarin.Forms;
using Xunit;
using Zenmebex.Communication.BluetoothLE;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using AppResources = IPress.Resources.Resources;

namespace IPress.Tests
{
    /// <summary>
    /// The menu's app settings (language, pressure unit, brand) and imprint, and the exception log of the Android head.
    /// The language is switched back to English at the end of each test that switches it (other tests look up English texts).
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Used both for looking up German resource texts, so expectations follow the resource
        /// files rather than hard-coded words, and as the culture set before a save.
        /// </summary>
        static readonly CultureInfo German = new CultureInfo("de");

        /// <summary>
        /// Resolves the service and reads the settings on every call, so each use in an assertion
        /// sees the state at that moment.
        /// </summary>
        static Settings SavedSettings() => App.Container.Resolve<SettingsService>().GetSettings();

        /// <summary>Goes home, opens the layout page's menu and taps the item with the text (tiles run their command off the main
        /// thread: waits for the menu and the view); returns the screen.</summary>
        static string OpenFromMenu(string item, string view)
        {
            AppSession.Home();
            // The menu button is addressed by its command's name, which the rendered screen shows
            // for it.
            AppSession.TapText(nameof(LayoutPageViewModel.ShowContextMenuCommand));
            // Waits for the item before tapping, because the menu opens from a tile whose command
            // runs off the main thread and an immediate tap could miss it.
            AppSession.WaitFor(item);
            AppSession.TapText(item);
            // Returns the first screen on which the view's name followed by a colon appears, e.g.
            // "AppSettingsView:".
            return AppSession.WaitFor(view + ":");
        }

        /// <summary>Back to English and bar (through the app's own setters), whatever the test left.</summary>
        static void Restore() => AppSession.Phone.OnMainThread(() =>
        {
            // Runs on the main thread because it changes the culture and the saved settings the UI
            // reads; the language goes back through App.SetCulture and the unit is saved as bar.
            App.SetCulture(Constants.FallbackCulture);
            var settingsService = App.Container.Resolve<SettingsService>();
            var settings = settingsService.GetSettings();
            settings.PressureUnit = PressureUnit.Bar;
            settingsService.SaveSettings(settings);
        });

        [Fact]
        public void AppSettings_LanguageAndUnitAreSwitchedAndSaved_BrandOpensTheBrandSelection()
        {
            // Captured once, before any language switch, and reused for every later opening of the
            // settings.
            string menuItem = AppResources.AppConfiguration;
            try
            {
                var screen = OpenFromMenu(menuItem, nameof(Views.AppSettingsView));
                // Titles render in upper case, so the expected text is upper-cased too.
                Assert.Contains(menuItem.ToUpper(), screen);

                AppSession.TapText("DEUTSCH");
                AppSession.TapText("PSI");

                // Both taps must already be saved: the language key as the short code "de" and the
                // unit as Psi.
                Assert.Equal(("de", PressureUnit.Psi), (SavedSettings().LanguageKey, SavedSettings().PressureUnit));
                screen = OpenFromMenu(menuItem, nameof(Views.AppSettingsView));
                // The reopened view must show the German texts, taken from the resource manager
                // with the German culture.
                Assert.Contains(AppResources.ResourceManager.GetString("AppConfiguration", German).ToUpper(), screen);
                Assert.Contains(AppResources.ResourceManager.GetString("ChangeAppDesign", German), screen);

                AppSession.TapText("ENGLISH");
                // Switching back saves "en", and the static resource properties return English
                // again, which the English comparisons that follow depend on.
                Assert.Equal("en", SavedSettings().LanguageKey);
                Assert.Equal("Change design", AppResources.ChangeAppDesign);

                Assert.Contains(menuItem.ToUpper(), OpenFromMenu(menuItem, nameof(Views.AppSettingsView)));
                // The design entry opens the brand selection as a page laid over the layout page
                // that still holds the settings view.
                screen = AppSession.TapText(AppResources.ChangeAppDesign);
                Assert.StartsWith("(on top of LayoutPage with AppSettingsView)", screen);
                Assert.Contains("BrandSelectionPage:", screen);
            }
            finally
            {
                // Runs even when an assertion fails, so no other test starts in German or psi.
                Restore();
                AppSession.Home();
            }
        }

        [Fact]
        public void Imprint_ShowsTheCompanyAndTheAppsVersion()
        {
            var screen = OpenFromMenu(AppResources.Impressum, nameof(Views.AppImpressView));

            Assert.Contains(AppResources.Impressum.ToUpper(), screen);
            // Each line of the multi-line imprint text must appear somewhere on the screen,
            // whatever else the renderer puts between them.
            Assert.All(AppResources.ImpressumText.Split('\n'), line => Assert.Contains(line, screen));
            // The version shown is the first three parts of the Android head assembly's version,
            // e.g. 1.4.2 from 1.4.2.0.
            Assert.Contains("Version " + typeof(IPress.Droid.MainActivity).Assembly.GetName().Version.ToString(3), screen);
        }

        /// <summary>
        /// NoInlining keeps the task in this method's own frame, so once it returns nothing on the
        /// test's stack still references the task and the collector can finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LeaveAFaultedTaskUnobserved(string message)
        {
            // Polls until the task has faulted without awaiting it or reading its Exception, which
            // leaves the exception unobserved.
            var task = Task.Run(() => throw new InvalidOperationException(message));
            while (!task.IsCompleted)
                Thread.Sleep(10);
        }

        [Fact]
        public void ExceptionLog_AnUnobservedTaskExceptionLandsInTheLogFile()
        {
            // Reading Phone makes sure the app session exists before the handler is looked up
            // through DependencyService.
            _ = AppSession.Phone;
            var handler = DependencyService.Get<IExceptionHandler>();
            // A fresh GUID makes the message unique, so an entry left by an earlier run cannot
            // satisfy the check.
            var message = "unobserved " + Guid.NewGuid();

            LeaveAFaultedTaskUnobserved(message);
            // Collecting and then waiting for finalizers lets the faulted task's finalization
            // raise TaskScheduler.UnobservedTaskException, whose entry the log file must then
            // contain.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.Contains(message, handler.GetLogFile());
            // Removes the log so entries do not pile up across runs.
            handler.DeleteLogFile();
        }

        [Fact]
        public void Language_ASavedCultureWithoutResourcesFallsBackToEnglishAtTheNextStart()
        {
            try
            {
                AppSession.Home();
                AppSession.Phone.OnMainThread(() =>
                {
                    // The culture is German while the saved key is "fr-FR", which the test expects
                    // to have no resources, so the next start must replace it with English.
                    App.SetCulture(German);
                    var settingsService = App.Container.Resolve<SettingsService>();
                    var settings = settingsService.GetSettings();
                    settings.LanguageKey = "fr-FR";
                    settingsService.SaveSettings(settings);
                });

                // Presses back at most ten times until the app reports it was closed; the resume
                // then starts it again from the saved settings.
                for (int i = 0; i < 10 && !AppSession.Do("back").StartsWith("(IPress was closed"); i++) { }
                AppSession.Do("resume");

                Assert.Equal("en", SavedSettings().LanguageKey);
                Assert.Equal("Imprint", AppResources.Impressum);
            }
            finally
            {
                Restore();
                AppSession.Home();
            }
        }

        [Fact]
        public void PressureUnit_ToolInformationShowsTheToolsBarInPsiByTheFactor14_5038()
        {
            _ = AppSession.Phone;
            // The simulated tool's last pressure is in bar; the expected screen value is computed
            // from it.
            var simulated = SimulatedPressTool.Find("ZC100101");
            // Psi is saved before connecting, so the information view renders in psi from the
            // start.
            AppSession.Phone.OnMainThread(() =>
            {
                var settingsService = App.Container.Resolve<SettingsService>();
                var settings = settingsService.GetSettings();
                settings.PressureUnit = PressureUnit.Psi;
                settingsService.SaveSettings(settings);
            });
            try
            {
                AppSession.ConnectTool("ZC100101");
                AppSession.TapText(AppResources.ToolInformation);
                string screen = AppSession.WaitFor("Pressure psi:");

                var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
                // Takes the first non-image line after the recent pressure label and expects bar
                // times 14.5038, rounded by Convert.ToInt32 to the nearest integer (ties to even);
                // e.g. 500 bar gives 7251.9 and the text 7252.
                Assert.Equal(Convert.ToInt32(simulated.LastPressure * 14.5038).ToString(), lines.Skip(lines.IndexOf(AppResources.RecentPressureValue1) + 1).First(l => !l.StartsWith("(image ")));
            }
            finally
            {
                Restore();
                AppSession.Home();
            }
        }
    }
}
