/*
 * Drives the project screens through the shared AppSession phone: the projects list, one project's
 * edit, check-in, check-out, close and delete, an operation's comment, and the service report PDF.
 * Each test starts from data it makes itself through the app's ApiCommunicationService, with names
 * made unique so data left by other tests never matches. Screen steps follow a tap, then a WaitFor
 * on text that proves the next state has loaded. Results are then read back through the API or
 * from the ProjectViewModel. PdfText recovers the report's text from the written PDF by mapping
 * glyph ids back through each font's ToUnicode map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using IPress.Helpers;
using IPress.Models;
using IPress.Resources;
using IPress.Services;
using IPress.ViewModels;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xunit;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1;
using Zenmebex.API.DataTransferObjects.Zenmebex.V1.Helper;
using Zenmebex.Communication.BluetoothLE.TerminalIO;
using R = IPress.Resources.Resources;

namespace IPress.Tests
{
    /// <summary>
    /// Projects (issue 8): the list, a project (load, edit, check the tool in and out, close, delete), an operation's comment and
    /// the service report, driven through the app; then the rules they rest on. Projects the test needs as a starting point are
    /// made through the app's own ApiCommunicationService (as the app's user, against the API stand-in).
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// Resolved again on every access, on the main thread, from the app's own container.
        /// </summary>
        static ApiCommunicationService Api => AppSession.Phone.OnMainThread(() => App.Container.Resolve<ApiCommunicationService>());

        static AuthenticationService Auth => AppSession.Phone.OnMainThread(() => App.Container.Resolve<AuthenticationService>());

        /// <summary>
        /// Six hex characters of a new GUID, added to project names and serials so that a test
        /// finds only its own projects.
        /// </summary>
        static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 6);

        static async Task<int> NewProjectAsync(string name, string comment = null) =>
            (await Api.AddProjectAsync(name, comment)).Content.ProjectId;

        /// <summary>A paused project whose step of the tool (serial) holds operations with these results (OperationStopId).</summary>
        static async Task<int> ProjectWithOperationsAsync(string name, string serial, params int[] results)
        {
            // The step starts at tool counter 40. Operation i gets counter 41 + i and pressure 651
            // + 11·i, so the first three pressures are 651, 662 and 673, which other tests look
            // for on screen and in the report.
            var id = await NewProjectAsync(name, "Comment of " + name);
            await Api.AddProjectStepAsync(id, Auth.CurrentUserName, serial, 40);
            await Api.AddProjectStepOperationsAsync(id, serial, results.Select((r, i) => new ZenmebexToolOperation
            {
                TotalCounter = 41 + i,
                OperationDate = DateTime.Now.AddMinutes(i - 10),
                Pressure = 651 + i * 11,
                OperationStopId = r
            }).ToArray());
            // The end counter 40 + n equals the last operation's counter, so the closed step stays
            // consistent with its operations.
            await Api.CloseProjectStepAsync(id, serial, 40 + results.Length, new DateTime(2023, 2, 1));
            return id;
        }

        /// <summary>The projects list, from home.</summary>
        static string OpenProjects()
        {
            AppSession.Home();
            AppSession.TapText(R.ManageProjects);
            // The Closed heading is the text waited for before the list is used.
            return AppSession.WaitFor(R.ProjectsClosed);
        }

        /// <summary>The project (by its unique name) opened from the projects list; waits until it is loaded.</summary>
        static string OpenProject(string name)
        {
            OpenProjects();
            AppSession.WaitFor(name);
            AppSession.TapText(name);
            // Screen rows render as "label | value", so this waits for the name row that appears
            // once the project has loaded.
            return AppSession.WaitFor(R.LabelProjectName + " | " + name);
        }

        /// <summary>
        /// Regex.Escape makes the text match literally, so names with regex characters are counted
        /// correctly.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// <summary>
        /// Polls every 100 ms for up to 10 seconds. If the condition is never met, the last value
        /// read is returned instead of throwing, and the caller's assertion reports the failure.
        /// </summary>
        static T Eventually<T>(Func<T> read, Func<T, bool> done)
        {
            var value = read();
            for (var end = DateTime.UtcNow.AddSeconds(10); !done(value) && DateTime.UtcNow < end; value = read())
                Thread.Sleep(100);
            return value;
        }

        /// <summary>
        /// Blocks on the async call and returns Content without checking Result.
        /// </summary>
        static FullProjectDto Project(int id) => Api.GetProjectAsync(id).GetAwaiter().GetResult().Content;

        [Fact]
        public async Task ProjectsList_ShowsActivePausedAndClosedProjectsOnce_OpensOne_AndCreatesOne()
        {
            AppSession.EnsureLoggedIn();
            var id = Unique();
            // Three states: a project with no step, one with an open step for a tool, and a closed
            // one.
            await NewProjectAsync("Paused " + id);
            var active = await NewProjectAsync("Active " + id);
            await Api.AddProjectStepAsync(active, Auth.CurrentUserName, "ZX" + id, 10);
            var closed = await NewProjectAsync("Closed " + id);
            await Api.CloseProjectAsync(closed, "Closed " + id, null);

            OpenProjects();
            // Sleep then resume makes the list load again, which must not duplicate entries.
            AppSession.Do("sleep");
            AppSession.Do("resume");
            var screen = AppSession.WaitFor("Closed " + id);

            Assert.Equal(new[] { 1, 1, 1 }, new[] { "Active " + id, "Paused " + id, "Closed " + id }.Select(p => Count(screen, p)));
            // All seven texts must be found and appear in this order, including the active
            // project's tool serial under it.
            var order = new[] { R.ProjectsActive, "Active " + id, "ZX" + id, R.ProjectsPaused, "Paused " + id, R.ProjectsClosed, "Closed " + id }.Select(t => screen.IndexOf(t)).ToArray();
            Assert.True(order.All(i => i >= 0) && order.SequenceEqual(order.OrderBy(i => i)), screen);

            AppSession.TapText("Paused " + id);
            // The check-in button is shown upper-cased on screen.
            Assert.Contains(R.ButtonCheckInTool.ToUpper(), AppSession.WaitFor(R.LabelProjectName + " | Paused " + id));

            OpenProjects();
            // The first tap opens the form and the second, after the name is typed, submits it.
            AppSession.TapText(R.ButtonCreateProject);
            AppSession.TypeInto(R.LabelProjectName, "Created " + id);
            AppSession.TapText(R.ButtonCreateProject);
            AppSession.WaitFor(R.ButtonCheckInTool);
            var created = (await Api.GetProjectsAsync()).Content.Single(p => p.ProjectName == "Created " + id);
            // A newly created project has no step yet, so the API reports it as Paused.
            Assert.Equal(ProjectState.Paused, created.ProjectState);
        }

        [Fact]
        public async Task Project_IsLoadedEditedCheckedInAndOutClosedAndDeleted()
        {
            const string serial = "ZC100102";
            AppSession.EnsureLoggedIn();
            var id = Unique();
            var other = await NewProjectAsync("Other " + id);
            var project = await NewProjectAsync("Project " + id, "Old comment");
            AppSession.ConnectTool(serial);
            // The connected tool is first put into another open project, so checking it in here
            // must be refused.
            await Api.AddProjectStepAsync(other, Auth.CurrentUserName, serial, 0);

            // a tool in another open project is refused
            OpenProject("Project " + id);
            AppSession.TapText(R.ButtonCheckInTool);
            AppSession.WaitFor(R.QuestionCheckInCurrentTool);
            AppSession.Do("yes");
            AppSession.WaitFor(R.ErrorToolAlreadyInOtherProject);
            AppSession.Do("ok");
            // Closing that step frees the tool for the check-in below.
            await Api.CloseProjectStepAsync(other, serial, 0, DateTime.Now);

            // checked in; the operations since then are uploaded on check-out, not the one before
            AppSession.Do("crimp " + serial);
            AppSession.TapText(R.ButtonCheckInTool);
            AppSession.WaitFor(R.QuestionCheckInCurrentTool);
            AppSession.Do("yes");
            AppSession.WaitFor(R.ButtonCheckOutTool);
            AppSession.Do("crimp " + serial);
            AppSession.Do("crimp " + serial);
            AppSession.TapText(R.ButtonCheckOutTool);
            var screen = AppSession.WaitFor(R.LabelOperationsCount + " | 2");
            Assert.Contains(R.ButtonCheckInTool.ToUpper(), screen);
            var step = Project(project).ProjectSteps.Single();
            // Only the two crimps after check-in are uploaded, with counters following the step's
            // start counter.
            Assert.Equal(new[] { step.StartToolCounter + 1, step.StartToolCounter + 2 }, step.Operations.Select(o => o.ToolTotalCounter));
            Assert.Equal(step.StartToolCounter + 2, step.EndToolCounter);

            // name and comment are saved when leaving
            AppSession.TypeInto(R.LabelProjectName, "Renamed " + id);
            AppSession.TypeInto(R.PlaceholderComment, "New comment");
            AppSession.Do("back");
            // The save runs after leaving the screen, so the comment is polled for instead of read
            // once.
            Assert.Equal("New comment", Eventually(() => Project(project), p => p.Comment == "New comment").Comment);

            // loaded again: paused, its operations; closed: read-only; deleted
            screen = OpenProject("Renamed " + id);
            Assert.Contains("Paused", screen);
            Assert.Contains(R.LabelOperationsCount + " | 2", screen);
            Assert.Contains(R.LabelOperationsOk + " | 2", screen);
            AppSession.TapText(R.ButtonCloseProject);
            screen = AppSession.WaitFor(R.ButtonShowProjectReport);
            // A closed project shows its name field as disabled.
            Assert.Contains("\"Renamed " + id + "\" (disabled)", screen);
            AppSession.TapText(R.ButtonDeleteProject);
            AppSession.WaitFor(R.RequestDeleteProject);
            AppSession.Do("yes");
            // Once deleted, the project can no longer be fetched.
            Assert.Equal(HttpResult.Failed, (await Api.GetProjectAsync(project)).Result);
        }

        [Fact]
        public async Task OperationComment_IsEditedAndSaved()
        {
            AppSession.EnsureLoggedIn();
            var id = Unique();
            // Two successful operations with pressures 651 and 662.
            var project = await ProjectWithOperationsAsync("Commented " + id, "ZT" + id, 0, 0);

            OpenProject("Commented " + id);
            AppSession.TapText(R.LabelOperations);
            // Selects the second operation's row by its pressure, 651 + 11.
            AppSession.TapText(" 662");
            AppSession.WaitFor(R.LabelEditComment);
            AppSession.TypeInto(R.PlaceholderComment, "Re-crimped " + id);
            AppSession.Do("back");

            Assert.Contains("662 Re-crimped " + id, AppSession.WaitFor("Re-crimped " + id));
            // Only the edited operation gets a comment, and the other keeps null.
            Assert.Equal(new string[] { null, "Re-crimped " + id }, Project(project).ProjectSteps.Single().Operations.Select(o => o.ToolOperationComment));
        }

        [Fact]
        public async Task ServiceReport_OfAClosedProjectIsWrittenOpenedAndShared()
        {
            AppSession.EnsureLoggedIn();
            var id = Unique();
            // 218 operations where only the third ends with stop id 3, enough for the report to
            // run past its first 220 rows.
            var project = await ProjectWithOperationsAsync("Report " + id, "ZR" + id, new[] { 0, 0, 3 }.Concat(Enumerable.Repeat(0, 215)).ToArray());
            await Api.CloseProjectAsync(project, "Report " + id, "Done in " + id);

            OpenProject("Report " + id);
            AppSession.TapText(R.ButtonShowProjectReport);
            var opened = AppSession.WaitFor("opened:");
            // Group 1 is the content URI that the share intent must reuse, and group 2 is the file
            // name under the app's files folder.
            var uri = Regex.Match(opened, @"android.intent.action.VIEW (content://ipress.droid.fileprovider/files/(\S+)) \(application/pdf\) granted read");
            Assert.True(uri.Success, opened);
            var file = System.IO.Path.Combine(Android.App.DeviceScreen.FilesPath, uri.Groups[2].Value);
            var text = PdfText(file);
            var data = Project(project);
            // User and company names may be null, so nulls are dropped. 3038 is the last
            // operation's pressure, 651 + 217·11.
            foreach (var expected in new[] { "Report " + id, "Done in " + id, "ZR" + id, data.UserName, data.CompanyName, "662", "673", "3038" }.Where(e => e != null)) // 3038: the last of 218 operations, past the first 220 rows
                Assert.Contains(expected, text);
            AppSession.Do("back");

            AppSession.TapText(R.ButtonShareProjectReport);
            // Sharing must hand over the same file, with the SEND action and read permission
            // granted.
            Assert.Contains("android.intent.action.SEND " + uri.Groups[1].Value + " (application/pdf) granted read", AppSession.WaitFor("opened:"));
            AppSession.Do("back");
        }

        /// <summary>The text a PdfSharpCore document shows: its glyph ids mapped back to characters through each font's ToUnicode map.</summary>
        static string PdfText(string file)
        {
            var text = new StringBuilder();
            using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                foreach (var page in document.Pages)
                {
                    // Font resources of this page, looked up by the name each Tf operator selects.
                    var fonts = page.Resources.Elements.GetDictionary("/Font");
                    var map = new Dictionary<int, char>();
                    // Operators are read in content order, so each Tj is decoded with the map of
                    // the latest Tf before it.
                    foreach (var op in ContentReader.ReadContent(page).OfType<COperator>())
                    {
                        if (op.OpCode.Name == "Tf")
                        {
                            // The font name operand's leading slash is trimmed and a single one
                            // added, to match the resource dictionary key.
                            var unicode = fonts.Elements.GetDictionary("/" + ((CName)op.Operands[0]).Name.TrimStart('/')).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue;
                            // Each "<first><last><destination>" range keeps only its first code,
                            // mapped to the destination character. Glyphs inside a range beyond
                            // the first are therefore read as '?'.
                            map = Regex.Matches(Encoding.ASCII.GetString(unicode), "<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>")
                                .ToDictionary(m => Convert.ToInt32(m.Groups[1].Value, 16), m => (char)Convert.ToInt32(m.Groups[3].Value, 16));
                        }
                        else if (op.OpCode.Name == "Tj")
                        {
                            // Glyph ids are two bytes each, high byte first, so bytes 0x00 0x2A
                            // give id 42.
                            var glyphs = ((CString)op.Operands[0]).Value;
                            // i + 1 < Length leaves out a trailing odd byte.
                            for (int i = 0; i + 1 < glyphs.Length; i += 2)
                                text.Append(map.TryGetValue(glyphs[i] << 8 | glyphs[i + 1], out var c) ? c : '?');
                            // One line per Tj, so neighbouring texts are not joined together.
                            text.Append('\n');
                        }
                    }
                }
            return text.ToString();
        }

        /// <summary>A project's view model as the project view loads it (on the main thread).</summary>
        static ProjectViewModel Loaded(int? projectId, Func<ProjectViewModel, bool> ready)
        {
            var vm = AppSession.Phone.OnMainThread(() =>
            {
                var model = App.Container.Resolve<ProjectViewModel>();
                // A null id makes the view model treat this as a new project.
                model.ProjectId = projectId;
                // OnAppearing starts the load, as it does when the view appears.
                model.OnAppearing();
                return model;
            });
            // The same view model is returned each time, so this waits until its properties show
            // that loading has finished.
            return Eventually(() => vm, ready);
        }

        [Fact]
        public async Task ProjectStatus_FollowsTheProjectsState_AndOnlyAClosedProjectIsReadOnly()
        {
            AppSession.EnsureLoggedIn();
            var id = Unique();
            var paused = await NewProjectAsync("Paused " + id);
            var open = await NewProjectAsync("Open " + id);
            await Api.AddProjectStepAsync(open, Auth.CurrentUserName, "ZS" + id, 5);
            var closed = await NewProjectAsync("Closed " + id);
            await Api.CloseProjectAsync(closed, "Closed " + id, null);

            // Select is lazy, so the four view models are created and loaded only when the
            // assertion enumerates them.
            var status = new[] { (int?)null, paused, open, closed }
                .Select(p => Loaded(p, m => m.ProjectStatus != ProjectStatus.Undefined)).Select(m => (m.ProjectStatus, m.IsReadOnly));

            // A null id gives New. Only the closed project is read-only.
            Assert.Equal(new[] { (ProjectStatus.New, false), (ProjectStatus.Paused, false), (ProjectStatus.Active, false), (ProjectStatus.Closed, true) }, status);
        }

        [Fact]
        public async Task OperationCounts_OnlyAnOperationEndingWithStopIdZeroIsOk()
        {
            AppSession.EnsureLoggedIn();
            var id = Unique();
            // Stop ids 0, 4, 0 and 1 mean two operations are OK and two are not.
            var project = await ProjectWithOperationsAsync("Counted " + id, "ZO" + id, 0, 4, 0, 1);

            var model = Loaded(project, m => m.Operations.Count == 4);

            Assert.Equal((4, 2, 2), (model.OperationsCount, model.OperationsOkCount, model.OperationsNotOkCount));
            // Operations are numbered from 1 in upload order, each keeping its own stop id as
            // result.
            Assert.Equal(new[] { (1, 0), (2, 4), (3, 0), (4, 1) }, model.Operations.Select(o => (o.OperationInProjectNumber, o.OperationResult.Value)));
        }

        [Fact]
        public async Task CheckOut_WithNoOperationSinceCheckIn_UploadsNoneAndClosesTheStep()
        {
            const string serial = "ZC100103";
            AppSession.EnsureLoggedIn();
            var id = Unique();
            var project = await NewProjectAsync("Empty " + id);
            AppSession.ConnectTool(serial);

            OpenProject("Empty " + id);
            AppSession.TapText(R.ButtonCheckInTool);
            AppSession.WaitFor(R.QuestionCheckInCurrentTool);
            AppSession.Do("yes");
            AppSession.WaitFor(R.ButtonCheckOutTool);
            // Check-out follows immediately, with no crimp since check-in.
            AppSession.TapText(R.ButtonCheckOutTool);
            AppSession.WaitFor(R.ButtonCheckInTool);

            var step = Project(project).ProjectSteps.Single();
            // No operation is uploaded, the end counter equals the start counter, and the step
            // gets an end date.
            Assert.Equal((0, (int?)step.StartToolCounter, true), (step.Operations.Count, step.EndToolCounter, step.EndDate.HasValue));
        }

        [Fact]
        public void ServiceReport_OfAnOpenProjectIsRefused()
        {
            var open = new FullProjectDto { ProjectState = ProjectState.Open, ProjectSteps = new List<FullProjectStepDto>() };

            // Assert.Throws needs the exact type, so the report must throw a plain Exception and
            // not a subclass.
            var refused = Assert.Throws<Exception>(() => PdfGenerator.CreateServiceReport(open));

            // The message is the localized incomplete-project text.
            Assert.Equal(ProjectProtocolResources.ExceptionIncompleteProject, refused.Message);
        }
    }
}
