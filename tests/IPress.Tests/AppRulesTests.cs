/*
 * Tests app rules without a running platform: settings persistence, version ordering, value
 * converters, project state mapping and the HTTP result when no server answers. Settings go
 * through an in-memory IFileHandling, which a SettingsService built by reflection uses instead of
 * its usual file handler. LoggedIn builds on that service: it saves a token and user name, then
 * points an AuthenticationService at a chosen address. The HTTP test uses LoggedIn to reach a port
 * where nothing listens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IPress.Converters;
using IPress.Helpers;
using IPress.Models;
using IPress.Services;
using Xamarin.Forms;
using Xunit;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using Zenmebex.Communication.BluetoothLE.TerminalIO;

namespace IPress.Tests
{
    /// <summary>
    /// The app's rules that need no platform: settings, version comparison, converters, project state, HTTP results.
    /// </summary>
    public class AppRulesTests
    {
        /// <summary>The app's private files, in memory.</summary>
        class MemoryFiles : IFileHandling
        {
            /// <summary>
            /// Keyed by file name. Text is stored as UTF-8 bytes, so ReadFile and ReadBinaryFile
            /// see the same content.
            /// </summary>
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public bool FileExists(string fileName) => Files.ContainsKey(fileName);
            /// <summary>
            /// Reading a name that was never written throws KeyNotFoundException from the
            /// dictionary indexer, as ReadFile does.
            /// </summary>
            public byte[] ReadBinaryFile(string fileName) => Files[fileName];
            public void WriteBinaryFile(string fileName, byte[] data) => Files[fileName] = data;
            public string ReadFile(string fileName) => Encoding.UTF8.GetString(Files[fileName]);
            public void WriteFile(string fileName, string text) => Files[fileName] = Encoding.UTF8.GetBytes(text);
            public void DeleteFile(string fileName) => Files.Remove(fileName);
            /// <summary>
            /// Opening a PDF always reports failure and sharing does nothing, so no test here can
            /// depend on either.
            /// </summary>
            public bool TryOpenPdf(string fileName) => false;
            public void ShareFile(string fileName) { }
        }

        /// <summary>A SettingsService over the given files instead of the platform's (no DependencyService involved).</summary>
        static SettingsService Settings(MemoryFiles files)
        {
            // GetUninitializedObject skips every constructor, so all fields keep their default
            // values. The only field set afterwards is the file handler, which means
            // SettingsService methods that touch other fields would see null.
            var service = (SettingsService)RuntimeHelpers.GetUninitializedObject(typeof(SettingsService));
            // If the field is renamed, GetField returns null and SetValue throws a
            // NullReferenceException, failing every test that uses this helper.
            typeof(SettingsService).GetField("_fileHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, files);
            return service;
        }

        [Fact]
        public void Settings_AreWrittenToTheSettingsFileAndReadBack()
        {
            var files = new MemoryFiles();
            var service = Settings(files);
            // The store starts empty, so this checks that Init creates the settings file when none
            // exists.
            service.Init();
            Assert.True(files.FileExists(App.SETTINGS_FILE_NAME));

            var settings = service.GetSettings();
            settings.LanguageKey = "de";
            settings.PressureUnit = PressureUnit.Psi;
            settings.BrandName = "Milalio";
            settings.BatteryCapacity = 2.5;
            settings.DecommissionPageDisplayTime = 1700000000000;
            settings.Auth = "token";
            service.SaveSettings(settings);

            // A second service over the same files has no in-memory state, so the values can only
            // come from what SaveSettings wrote.
            var read = Settings(files).GetSettings();
            // One tuple compares all six values at once. The casts make the element types match
            // the settings properties so that tuple equality holds.
            Assert.Equal(("de", PressureUnit.Psi, "Milalio", (double?)2.5, 1700000000000L, "token"),
                (read.LanguageKey, read.PressureUnit, read.BrandName, read.BatteryCapacity, read.DecommissionPageDisplayTime, read.Auth));
        }

        [Fact]
        public void Settings_AnUnreadableFileIsReplacedByDefaults()
        {
            var files = new MemoryFiles();
            // Content that cannot be parsed as settings. Init must not throw on it and must fall
            // back to defaults, with no language and bar as the pressure unit.
            files.Files[App.SETTINGS_FILE_NAME] = Encoding.UTF8.GetBytes("not xml");
            var service = Settings(files);
            service.Init();
            var settings = service.GetSettings();
            Assert.Null(settings.LanguageKey);
            Assert.Equal(PressureUnit.Bar, settings.PressureUnit);
        }

        /// <summary>
        /// Parts are compared as numbers. "1.2.10" is after "1.2.9" because 10 &gt; 9, where
        /// ordinal string order would say the opposite. A missing part counts equal to 0, and in
        /// these cases a non-numeric part also compares equal to 0.
        /// </summary>
        [Theory]
        [InlineData("1.2.10", "1.2.9", 1)]
        [InlineData("2.0", "10.0", -1)]
        [InlineData("1.2", "1.2.0", 0)]
        [InlineData("1.x.3", "1.0.3", 0)]
        public void Versions_CompareByNumberPerPart(string x, string y, int expected)
        {
            // Math.Sign is used because Compare may return any positive or negative magnitude.
            Assert.Equal(expected, Math.Sign(new VersionStringComparer().Compare(x, y)));
        }

        [Fact]
        public void Converters_DoWhatTheirNamesSay()
        {
            // Convert returns object, so the expected value is a boxed bool.
            Assert.Equal(false, new BooleanNegationConverter().Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            // As the views use them: an editable (not read-only) field gets the colour, a read-only one none
            var readOnlyToColor = new ValueConverterGroup { new BooleanNegationConverter(), new BooleanColorConverter() };
            Assert.Equal(Color.White, readOnlyToColor.Convert(false, typeof(Color), Color.White, CultureInfo.InvariantCulture));
            Assert.Equal(Color.Transparent, readOnlyToColor.Convert(true, typeof(Color), Color.White, CultureInfo.InvariantCulture));

            var resultColor = new ToolOperationResultColorConverter();
            // Result 0 maps to green and a non-zero result such as 3 maps to red.
            Assert.Equal(Color.Green, resultColor.Convert(0, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Color.Red, resultColor.Convert(3, typeof(Color), null, CultureInfo.InvariantCulture));

            var battery = new BatteryLevelConverter();
            Assert.Equal("ic_battery_full.png", battery.Convert(BatteryLevel.Level80To100, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("ic_battery_few.png", battery.Convert(BatteryLevel.Level0To20, typeof(string), null, CultureInfo.InvariantCulture));
            // An unknown level has no image, so the converter returns null.
            Assert.Null(battery.Convert(BatteryLevel.Unknown, typeof(string), null, CultureInfo.InvariantCulture));

            var visibility = new ProjectStatusVisibilityConverter();
            // The parameter names the status to match. Active with "Activated" is visible, while
            // Paused with "Closed" and Undefined with "Synchronizing" are not.
            Assert.Equal(true, visibility.Convert(ProjectStatus.Active, typeof(bool), "Activated", CultureInfo.InvariantCulture));
            Assert.Equal(false, visibility.Convert(ProjectStatus.Paused, typeof(bool), "Closed", CultureInfo.InvariantCulture));
            Assert.Equal(false, visibility.Convert(ProjectStatus.Undefined, typeof(bool), "Synchronizing", CultureInfo.InvariantCulture));

            // The markers are removed and the text splits into three spans, with the bold flag
            // only on the span between the markers.
            var formatted = (FormattedString)new FormattedStringConverter().Convert("a <b>bold</b> end", typeof(FormattedString), null, CultureInfo.InvariantCulture);
            Assert.Equal(new[] { "a ", "bold", " end" }, formatted.Spans.Select(s => s.Text));
            Assert.Equal(FontAttributes.Bold, formatted.Spans[1].FontAttributes);

            var casing = new TextCasingConverter();
            // Null input stays null even with a casing parameter, and without a parameter the text
            // is returned unchanged.
            Assert.Null(casing.Convert(null, typeof(string), "Upper", CultureInfo.InvariantCulture));
            Assert.Equal("Text", casing.Convert("Text", typeof(string), null, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Expected spans are joined with "|", with a bold span prefixed by "*". For example, "a
        /// &lt;B&gt;bold&lt;/B&gt; end" gives "a |*bold| end", so capital markers count as bold and
        /// a marker left open makes the rest bold.
        /// </summary>
        [Theory]
        [InlineData("a <b>bold", "a |*bold")]
        [InlineData("a <B>bold</B> end", "a |*bold| end")]
        [InlineData("a <b>", "a |*")]
        public void FormattedText_ABoldMarkerLeftOpenInCapitalsOrAtTheEnd_IsConverted(string text, string spans)
        {
            // Running on a pool thread with a two-second wait turns a converter that loops on
            // these inputs into a failed test instead of a hung run.
            var converting = Task.Run(() => (FormattedString)new FormattedStringConverter().Convert(text, typeof(FormattedString), null, CultureInfo.InvariantCulture));

            Assert.True(converting.Wait(2000), "The converter does not return.");
            Assert.Equal(spans, string.Join("|", converting.Result.Spans.Select(s => (s.FontAttributes == FontAttributes.Bold ? "*" : "") + s.Text)));
        }

        [Theory]
        [InlineData(ProjectState.Open, ProjectStatus.Active)]
        [InlineData(ProjectState.Paused, ProjectStatus.Paused)]
        [InlineData(ProjectState.Closed, ProjectStatus.Closed)]
        public void ProjectState_MapsToProjectStatus(ProjectState state, ProjectStatus expected)
        {
            // Open maps to Active, while Paused and Closed keep their names.
            Assert.Equal(expected, state.ToProjectStatus());
        }

        [Fact]
        public void ProjectState_UnknownIsRejected_AndOnlyResultZeroIsASuccessfulOperation()
        {
            // 7 is not a defined ProjectState, so the mapping must throw instead of returning a
            // default status.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ProjectState)7).ToProjectStatus());
            Assert.True(new ProjectOperation { OperationResult = 0 }.IsOperationSuccessful());
            Assert.False(new ProjectOperation { OperationResult = 2 }.IsOperationSuccessful());
            // With no result set, the operation does not count as successful, so only an explicit
            // 0 does.
            Assert.False(new ProjectOperation().IsOperationSuccessful());
        }

        /// <summary>Answers each path with a fixed status and body on a free loopback port.</summary>
        static AuthenticationService LoggedIn(string apiAddress)
        {
            // The token and user name are saved before the AuthenticationService is built over
            // these settings.
            var files = new MemoryFiles();
            var settings = Settings(files);
            settings.SaveSettings(new Settings { Auth = "token", UserName = "user@example.com" });
            var auth = new AuthenticationService(settings);
            // Overwriting the private address sends every request from services built on this
            // instance to the given URL.
            typeof(AuthenticationService).GetField("_apiAddress", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(auth, apiAddress);
            return auth;
        }

        [Fact]
        public async Task HttpResult_WithNoServerIsFailed()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener leaves nothing listening
            // there, so the request is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The call must come back with a Failed result instead of throwing when the connection
            // is refused.
            var response = await new ApiCommunicationService(LoggedIn($"http://127.0.0.1:{port}/")).GetCurrentUserDataAsync();
            Assert.Equal(HttpResult.Failed, response.Result);
        }
    }
}
