using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IPress.Tests
{
    /// <summary>
    /// The one app of all app tests (App, LayoutPageViewModel and BluetoothLEManager are singletons): started once, the way
    /// the host starts it (stubs/Android.Host: the API stand-in on a free loopback port, simulated tools, a fresh files
    /// folder), and driven through the phone's screen as a user does.
    /// </summary>
    public static class AppSession
    {
        /// <summary>
        /// Filled only by Start.
        /// </summary>
        static readonly List<string> startScreens = new List<string>();
        /// <summary>
        /// ExecutionAndPublication runs Start once even when several threads ask. Tests also don't
        /// run in parallel, because they share the app's singletons.
        /// </summary>
        static readonly Lazy<Phone> phone = new Lazy<Phone>(Start, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>The started phone (started on first use, its start's dialogs and permission requests answered yes).</summary>
        public static Phone Phone => phone.Value;

        /// <summary>The screens of the start: the first one, then one after each answer to a dialog or permission request.</summary>
        public static IReadOnlyList<string> StartScreens
        {
            get
            {
                // Forces the start, which is what fills the list.
                _ = Phone;
                return startScreens;
            }
        }

        static Phone Start()
        {
            // A fresh files folder per run, so no settings or log-in carry over.
            var started = Phone.Start(Path.Combine(Path.GetTempPath(), "IPress.Tests", Guid.NewGuid().ToString("N")));
            startScreens.Add(started.Screen);
            // At most 10 answers: dialogs get ok, permission requests yes.
            for (int i = 0; i < 10 && (IsDialog(started.Screen) || started.Screen.StartsWith("permission request:")); i++)
                startScreens.Add(started.Do(IsDialog(started.Screen) ? "ok" : "yes"));
            return started;
        }

        static bool IsDialog(string screen) => screen.StartsWith("dialog:");

        /// <summary>The screen after the start settled, or the last one rendered.</summary>
        public static string Screen => Phone.Screen;

        /// <summary>Takes an input line (tap N, type N text, back, ok, yes, no, cancel, crimp SERIAL, sleep, resume); returns the screen (or a hint).</summary>
        public static string Do(string line) => Phone.Do(line);

        /// <summary>The number of the first numbered element of the screen whose text contains the text; fails when none does.</summary>
        public static int Find(string text)
        {
            // A case-insensitive match on part of the text; the first match wins.
            var item = Phone.Items.FirstOrDefault(i => i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (item == null)
                throw new Xunit.Sdk.XunitException($"Nothing numbered with \"{text}\" on the screen:{Environment.NewLine}{Phone.Screen}");
            return item.Number;
        }

        /// <summary>Taps the first numbered element whose text contains the text; returns the screen.</summary>
        public static string TapText(string text) => Do("tap " + Find(text));

        /// <summary>Types into the first text field whose placeholder (or the label above it) contains the label; returns the screen.</summary>
        public static string TypeInto(string label, string text)
        {
            // Only elements of kind "type" take text.
            var field = Phone.Items.FirstOrDefault(i => i.Kind == "type" && i.Text.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
            if (field == null)
                throw new Xunit.Sdk.XunitException($"No text field \"{label}\" on the screen:{Environment.NewLine}{Phone.Screen}");
            return Do($"type {field.Number} {text}");
        }

        /// <summary>Re-renders until the screen contains the text; fails after the timeout.</summary>
        public static string WaitFor(string text, int timeoutMilliseconds = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            string screen = Phone.Screen;
            // Polls every 100 ms with a fresh render; 10 s by default.
            while (screen.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (DateTime.UtcNow > end)
                    throw new Xunit.Sdk.XunitException($"\"{text}\" did not appear on the screen:{Environment.NewLine}{screen}");
                Thread.Sleep(100);
                screen = Phone.Render();
            }
            return screen;
        }

        /// <summary>Back to the home view (MainView): closes what Android shows over the app (or opens the app again), presses back while the layout page
        /// can go back, picks the first brand on the brand selection page, taps start on the start view and "not now" on the
        /// decommission notice. Returns the screen.</summary>
        public static string Home()
        {
            // At most 20 steps, then the test fails with the last screen.
            for (int i = 0; i < 20; i++)
            {
                var screen = Phone.Render();
                // Back dismisses whatever Android shows over the app.
                if (screen.StartsWith("dialog:") || screen.StartsWith("permission request:") || screen.StartsWith("request:") || screen.StartsWith("opened:"))
                {
                    Do("back");
                    continue;
                }
                if (screen.StartsWith("(IPress was closed"))
                {
                    Do("resume");
                    continue;
                }
                // A modal page is left by tapping its first element.
                if (Phone.OnMainThread(() => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Count > 0))
                {
                    Do("tap 1");
                    continue;
                }
                if (screen.StartsWith("(on top of"))
                {
                    // The modal page closed (in the background) after this screen was rendered: render again.
                    Thread.Sleep(100);
                    continue;
                }
                var view = Phone.OnMainThread(() => ViewModels.LayoutPageViewModel.Instance.CurrentView);
                if (view is Views.MainView)
                    return screen;
                // The decommission notice has no back, only its "not now" button.
                if (view is Views.AppDecommissionView)
                    TapText(IPress.Resources.Resources.ButtonInstallLinkNotNow);
                else if (Phone.OnMainThread(() => ViewModels.LayoutPageViewModel.Instance.CanGoBack))
                    Do("back");
                else
                    TapText(IPress.Resources.Resources.Start);
            }
            throw new Xunit.Sdk.XunitException("The home view was not reached:" + Environment.NewLine + Phone.Screen);
        }

        /// <summary>The tool the app is connected to (its ToolCommunicationService), or null.</summary>
        public static Zenmebex.Communication.BluetoothLE.TerminalIO.ZenmebexTool ConnectedTool =>
            Phone.OnMainThread(() => Autofac.ResolutionExtensions.Resolve<Services.ToolCommunicationService>(App.Container).ConnectedTool);

        /// <summary>Connects the simulated tool with this serial number (Phone.Tools) as a user does, unless the app is connected to it:
        /// home, disconnect another tool, connect, the help overlay, yes to turning Bluetooth on, the tool's button; then waits for the home
        /// view showing the tool's type. Returns the home screen.</summary>
        public static string ConnectTool(string serial)
        {
            var screen = Home();
            // A tool's listed name is "ZENMEBEX " followed by its serial.
            if (ConnectedTool?.Name == "ZENMEBEX " + serial)
                return screen;
            // Any other connected tool is disconnected first.
            DisconnectTool();
            TapText(IPress.Resources.Resources.ButtonConnect);
            WaitFor(IPress.Resources.Resources.WhatToDoText);
            TapText(IPress.Resources.Resources.WhatToDoText);
            // Waits up to 10 s for the tool to be listed, answering yes to the Bluetooth request
            // meanwhile.
            for (var end = DateTime.UtcNow.AddSeconds(10); Phone.Items.All(i => i.Text != "ZENMEBEX " + serial); screen = Phone.Render())
            {
                if (Phone.Screen.StartsWith("request:"))
                    Do("yes");
                else if (DateTime.UtcNow > end)
                    throw new Xunit.Sdk.XunitException($"ZENMEBEX {serial} was not found:{Environment.NewLine}{Phone.Screen}");
                Thread.Sleep(50);
            }
            TapText("ZENMEBEX " + serial);
            WaitFor(IPress.Resources.Resources.ButtonDisconnect);
            // The home view shows the tool's type only once the connection is done.
            return WaitFor(Phone.Tools.Single(t => t.Serial == serial).Type);
        }

        /// <summary>Disconnects the connected tool from the home view (if one is connected). Returns the home screen.</summary>
        public static string DisconnectTool()
        {
            var screen = Home();
            if (ConnectedTool == null)
                return screen;
            TapText(IPress.Resources.Resources.ButtonDisconnect);
            // Done only when the service has no tool and the screen no longer offers disconnect.
            for (var end = DateTime.UtcNow.AddSeconds(10); ConnectedTool != null || screen.IndexOf(IPress.Resources.Resources.ButtonDisconnect, StringComparison.OrdinalIgnoreCase) >= 0; Thread.Sleep(100))
            {
                if (DateTime.UtcNow > end)
                    throw new Xunit.Sdk.XunitException("The tool did not disconnect:" + Environment.NewLine + screen);
                screen = Phone.Render();
            }
            return screen;
        }

        /// <summary>The test user's e-mail address and password (EnsureLoggedIn registers it the first time).</summary>
        public const string UserEmail = "tester@example.com", UserPassword = "Tester-Pass1";

        /// <summary>Logs the app in as the test user (unless it already is) through the app's own AuthenticationService,
        /// registering the user at the API stand-in the first time; returns the service.</summary>
        public static Services.AuthenticationService EnsureLoggedIn()
        {
            _ = Phone;
            var auth = Autofac.ResolutionExtensions.Resolve<Services.AuthenticationService>(App.Container);
            // Already logged in as the test user: nothing is sent.
            if (auth.IsLoggedIn && auth.CurrentUserName == UserEmail)
                return auth;
            // The first log-in of a session fails while the user doesn't exist yet: it registers,
            // then logs in again. A failure of both fails the test.
            if (!auth.TryLoginAsync(UserEmail, UserPassword).GetAwaiter().GetResult()
                && !(auth.TryRegisterAsync(UserEmail, UserPassword, "Tess", "Tester", "ACME", "en", false).GetAwaiter().GetResult()
                     && auth.TryLoginAsync(UserEmail, UserPassword).GetAwaiter().GetResult()))
                throw new Xunit.Sdk.XunitException("The test user could not log in.");
            return auth;
        }
    }
}
