// Stand-in for Android's launcher and the phone's screen and touch: starts what the app needs (the web API stand-in, simulated
// press tools, Bluetooth switched off), launches MainActivity on a main thread that runs Xamarin.Forms' main-thread queue,
// shows Android's dialogs, permission requests, started activities and toasts (DeviceScreen.Host), renders the screen as
// text and takes the user's input lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using PressTool;
using Xamarin.Forms;
using ZenmebexApi;

namespace Android.Host
{
    public sealed class Phone : IDeviceScreen, IDisposable
    {
        /// <summary>The simulated tools the phone finds (serial, type, total operations).</summary>
        public static readonly IReadOnlyList<(string Serial, string Type, int Operations)> Tools = new[]
        {
            ("ZC100101", "PT-4020", 1234),
            ("ZC100102", "PT-4030", 87),
            ("ZC100103", "PT-4020", 5120)
        };

        const int QuietMilliseconds = 400;
        const int CapMilliseconds = 20000;
        const int BusyMilliseconds = 3000;
        const string Help = "inputs: tap N, type N text, back, ok, yes, no, cancel, crimp SERIAL, sleep, resume, quit";

        static Phone current;

        readonly ConcurrentQueue<Action> hostWork = new ConcurrentQueue<Action>();
        readonly List<Prompt> prompts = new List<Prompt>();
        readonly List<string> notes = new List<string>();
        readonly Thread mainThread;
        long lastActivity = DateTime.UtcNow.Ticks;
        volatile bool stopping;
        List<ScreenItem> items = new List<ScreenItem>();
        bool busy;

        Phone(ApiServer api)
        {
            Api = api;
            mainThread = new Thread(RunMainThread) { IsBackground = true, Name = "Android main" };
        }

        /// <summary>The web API stand-in the app talks to (IPRESS_API_ADDRESS).</summary>
        public ApiServer Api { get; }

        /// <summary>The launched activity (a new one when the app is opened again after back closed it).</summary>
        public IPress.Droid.MainActivity Activity { get; private set; }

        /// <summary>The last rendered screen.</summary>
        public string Screen { get; private set; } = "";

        /// <summary>The numbered elements of the last rendered screen.</summary>
        public IReadOnlyList<ScreenItem> Items => items;

        /// <summary>The app's files folder for a run: IPRESS_FILES_DIR, else ~/.local/share/IPress (kept across starts).</summary>
        public static string DefaultFilesDir =>
            Environment.GetEnvironmentVariable("IPRESS_FILES_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IPress");

        /// <summary>Starts the API stand-in and the simulated tools, points the app at them, launches MainActivity on a new main
        /// thread and waits until the start settles. One phone per process (the app's singletons).</summary>
        public static Phone Start(string filesDir)
        {
            if (current != null)
                throw new InvalidOperationException("The phone is already started.");
            // A phone's runtime hands blocked background waits (the tiles' touch, the tool's requests) new threads at once.
            ThreadPool.GetMinThreads(out int workers, out int ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 64), ports);
            DeviceScreen.FilesPath = Directory.CreateDirectory(filesDir).FullName;
            // The API stand-in and the tools keep their state beside the app's files: the same folder continues it, a fresh one starts afresh.
            var standIns = Directory.CreateDirectory(DeviceScreen.FilesPath.TrimEnd(Path.DirectorySeparatorChar) + ".standins").FullName;
            var api = ApiServer.StartAsync(stateFile: Path.Combine(standIns, "api.json")).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("IPRESS_API_ADDRESS", api.Address);
            foreach (var tool in Tools)
                if (SimulatedPressTool.Find(tool.Serial) == null)
                    new SimulatedPressTool(tool.Serial, tool.Type, tool.Operations, Path.Combine(standIns, tool.Serial + ".txt"));
            // The adapter starts switched off, so the app's enable request shows up as a prompt
            // that the user must answer.
            BluetoothAdapter.DefaultAdapter.Disable();
            var phone = current = new Phone(api);
            DeviceScreen.Host = phone;
            phone.mainThread.Start();
            phone.OnMainThread(phone.Launch);
            phone.Settle();
            return phone;
        }

        /// <summary>Runs the function on the main thread and returns its result.</summary>
        public T OnMainThread<T>(Func<T> function)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            hostWork.Enqueue(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            // If the main thread takes more than 20 s, this throws a TimeoutException instead of
            // waiting on.
            if (!done.Task.Wait(CapMilliseconds))
                throw new TimeoutException("The app's main thread does not respond.");
            return done.Task.Result;
        }

        public void OnMainThread(Action action) => OnMainThread<object>(() => { action(); return null; });

        /// <summary>Takes one input line; returns the screen after the phone settled, or a one-line hint.</summary>
        public string Do(string line)
        {
            var words = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Help;
            string hint;
            switch (words[0].ToLowerInvariant())
            {
                case "tap":
                    hint = words.Length == 2 && int.TryParse(words[1], out var tap) ? Input(() => Tap(tap)) : "tap N: N is the number on the screen";
                    break;
                case "type":
                    hint = words.Length >= 2 && int.TryParse(words[1], out var field) ? Input(() => Type(field, words.Length == 3 ? words[2] : "")) : "type N text: N is the number of the field";
                    break;
                case "back":
                case "ok":
                case "yes":
                case "no":
                case "cancel":
                    var word = words[0].ToLowerInvariant();
                    hint = Input(() => Answer(word));
                    break;
                case "crimp":
                    var tool = words.Length == 2 ? SimulatedPressTool.Find(words[1]) : null;
                    if (tool == null)
                        return "crimp SERIAL: the tools are " + string.Join(", ", Tools.Select(t => t.Serial));
                    tool.PerformOperation();
                    hint = null;
                    break;
                case "sleep":
                    hint = Input(() =>
                    {
                        if (Activity.IsFinishing)
                            return "IPress is closed; resume opens it again";
                        DeviceScreen.Sleep(Activity);
                        return null;
                    });
                    break;
                case "resume":
                    hint = Input(() =>
                    {
                        if (Activity.IsFinishing)
                            Launch();
                        else
                            DeviceScreen.Resume(Activity);
                        return null;
                    });
                    break;
                default:
                    return Help;
            }
            return hint ?? Settle();
        }

        /// <summary>Runs the input on the main thread; what the app throws is shown on the screen (as a crash would be).</summary>
        string Input(Func<string> input) => OnMainThread(() =>
        {
            try
            {
                return input();
            }
            catch (Exception e)
            {
                notes.Add("error: " + Flatten(e));
                return null;
            }
        });

        /// <summary>Waits until no main-thread action ran for a while (at most ~20 s) and, for a few seconds, until no activity
        /// indicator runs (a scan keeps one running), then renders.</summary>
        public string Settle()
        {
            var start = DateTime.UtcNow;
            Touch();
            while ((DateTime.UtcNow - start).TotalMilliseconds < CapMilliseconds)
            {
                Thread.Sleep(50);
                if ((DateTime.UtcNow.Ticks - Interlocked.Read(ref lastActivity)) / TimeSpan.TicksPerMillisecond < QuietMilliseconds)
                    continue;
                OnMainThread(() => RenderScreen(false));
                if (!busy || (DateTime.UtcNow - start).TotalMilliseconds > BusyMilliseconds)
                    break;
                Touch();
            }
            return Render();
        }

        /// <summary>Renders the screen now (toasts and errors since the last render included once).</summary>
        public string Render()
        {
            Screen = OnMainThread(() => RenderScreen(true));
            return Screen;
        }

        public void Dispose()
        {
            stopping = true;
            mainThread.Join(2000);
            DeviceScreen.Host = null;
            Api.DisposeAsync().AsTask().GetAwaiter().GetResult();
            current = null;
        }

        #region IDeviceScreen (called on the main thread)

        /// <summary>
        /// Unlike Android, which draws a dialog over the activity, this queues the dialog as a text
        /// prompt that is answered with words; taps and typing are refused while any prompt is
        /// open.
        /// </summary>
        void IDeviceScreen.ShowDialog(AlertDialog dialog) => prompts.Add(new Prompt { Dialog = dialog });

        void IDeviceScreen.RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            prompts.Add(new Prompt { Activity = activity, Permissions = permissions, RequestCode = requestCode });

        /// <summary>
        /// The started activity is recorded as a prompt and never runs; when a result is wanted,
        /// the answer alone decides it: Ok for yes, Canceled otherwise, with no data.
        /// </summary>
        void IDeviceScreen.StartActivity(Android.Content.Context context, Android.Content.Intent intent, int? requestCode) =>
            prompts.Add(new Prompt { Activity = context as Android.App.Activity, Intent = intent, RequestCode = requestCode ?? 0, WantsResult = requestCode.HasValue });

        /// <summary>
        /// Unlike Android, which shows a toast for a short or long time, this shows a toast once in
        /// the next full render, whatever its duration.
        /// </summary>
        void IDeviceScreen.ShowToast(string text) => notes.Add("toast: " + text);

        #endregion

        #region main thread

        void RunMainThread()
        {
            SynchronizationContext.SetSynchronizationContext(Device.MainThreadContext);
            Device.RunPending(0);
            while (!stopping)
            {
                bool ran = false;
                while (hostWork.TryDequeue(out var work))
                    work();
                try
                {
                    ran = Device.RunPending(10);
                }
                catch (Exception e)
                {
                    ran = true;
                    notes.Add("error: " + Flatten(e));
                }
                if (ran)
                    Touch();
            }
        }

        void Launch()
        {
            // As the launcher does: the app's activity whose manifest entry is the main launcher.
            var launcher = typeof(IPress.Droid.MainActivity).Assembly.GetTypes()
                .Single(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            Activity = (IPress.Droid.MainActivity)System.Activator.CreateInstance(launcher);
            try
            {
                DeviceScreen.Launch(Activity);
            }
            catch (Exception e)
            {
                notes.Add("error: " + Flatten(e));
            }
            Touch();
        }

        void Touch() => Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);

        static string Flatten(Exception e)
        {
            while (e is AggregateException || e is System.Reflection.TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e.GetType().Name + ": " + e.Message.Replace('\n', ' ');
        }

        string RenderScreen(bool showNotes)
        {
            var lines = new List<string>();
            var renderer = new ScreenRenderer();
            var prompt = prompts.LastOrDefault();
            var app = Xamarin.Forms.Application.Current;
            if (Activity != null && Activity.IsFinishing)
                lines.Add("(IPress was closed by back: the phone's home screen; resume opens it again)");
            else if (prompt != null)
                lines.AddRange(prompt.Render());
            else if (app?.MainPage == null)
                lines.Add("(no page)");
            else
            {
                var modals = app.MainPage.Navigation.ModalStack;
                var page = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
                if (page != app.MainPage)
                    lines.Add("(on top of " + Describe(app.MainPage) + ")");
                lines.AddRange(renderer.Render(page));
            }
            if (showNotes)
            {
                lines.AddRange(notes);
                notes.Clear();
            }
            items = renderer.Items;
            busy = renderer.Busy;
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The page's name and, for the layout page, the view it shows.</summary>
        static string Describe(Page page)
        {
            var presented = Descendants(page).OfType<ContentPresenter>().FirstOrDefault()?.Content;
            return page.GetType().Name + (presented != null ? " with " + presented.GetType().Name : "");
        }

        static IEnumerable<Element> Descendants(Element element) => element.LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        string Tap(int number)
        {
            if (prompts.Count > 0)
                return "answer first: " + prompts.Last().Answers;
            var item = items.FirstOrDefault(i => i.Number == number);
            if (item == null)
                return $"no [{number}] on the screen";
            var element = item.Element;
            if (item.Kind == "type")
                return $"[{number}] takes text: type {number} text";
            if (item.Kind == "item")
            {
                if (element.Parent is ListView list)
                {
                    // This sets SelectedItem directly, which raises ItemSelected but not the
                    // ItemTapped event that a real tap on a Xamarin.Forms ListView raises.
                    list.SelectedItem = element.BindingContext;
                    return null;
                }
                element = Descendants(element).FirstOrDefault(ScreenRenderer.IsTappable);
                if (element == null)
                    return null;
            }
            for (var e = element; e != null; e = e.Parent)
                if (e is VisualElement visual && !visual.IsEnabled)
                    return $"[{number}] is disabled";
            Touch();
            switch (element)
            {
                case ButtonElement button:
                    button.SendClicked();
                    break;
                case IPress.Controls.CheckBox checkBox:
                    checkBox.SendClicked();
                    break;
                case IPress.Controls.TouchableContentView tile:
                    // A finger down and up: TouchableContentView's own handlers (as its platform renderer calls them).
                    _ = tile.TouchDown();
                    tile.TouchUp();
                    break;
            }
            return null;
        }

        string Type(int number, string text)
        {
            if (prompts.Count > 0)
                return "answer first: " + prompts.Last().Answers;
            var item = items.FirstOrDefault(i => i.Number == number);
            if (item == null || !(item.Element is InputView input))
                return $"no text field [{number}] on the screen";
            if (input.IsReadOnly || !input.IsEnabled)
                return $"[{number}] is read-only";
            Touch();
            input.Text = text;
            return null;
        }

        string Answer(string word)
        {
            var prompt = prompts.LastOrDefault();
            if (prompt == null)
            {
                if (word != "back")
                    return "no dialog is open; " + Help;
                if (Activity.IsFinishing)
                    return "IPress is closed; resume opens it again";
                Touch();
                // When back finishes the activity, the activity is then put to sleep, and only
                // resume launches a new one.
                Activity.OnBackPressed();
                if (Activity.IsFinishing)
                    DeviceScreen.Sleep(Activity);
                return null;
            }
            var hint = prompt.Answer(word);
            if (hint == null)
            {
                prompts.Remove(prompt);
                Touch();
            }
            return hint;
        }

        #endregion

        /// <summary>What Android shows over the app: a dialog, a permission request or a started activity.</summary>
        sealed class Prompt
        {
            public AlertDialog Dialog;
            public Android.App.Activity Activity;
            public string[] Permissions;
            public int RequestCode;
            public Android.Content.Intent Intent;
            public bool WantsResult;

            static readonly Android.Content.DialogButtonType[] ButtonTypes =
                { Android.Content.DialogButtonType.Positive, Android.Content.DialogButtonType.Negative, Android.Content.DialogButtonType.Neutral };

            bool IsEnableBluetooth => Intent?.Action == BluetoothAdapter.ActionRequestEnable;

            public string Answers
            {
                get
                {
                    if (Dialog != null)
                    {
                        var answers = ButtonTypes.Where(t => Dialog.GetButtonText(t) != null).Select(t => $"{Word(t)} = {Dialog.GetButtonText(t)}").ToList();
                        answers.Add("back = close");
                        return string.Join(", ", answers);
                    }
                    if (Intent != null && !WantsResult)
                        return "ok or back = back to IPress";
                    return "yes = allow, no = deny";
                }
            }

            /// <summary>The word that presses the button: ok for the positive one, no for the negative, cancel for the neutral.</summary>
            string Word(Android.Content.DialogButtonType type)
            {
                var text = Dialog.GetButtonText(type).Trim().ToLowerInvariant();
                if (text == "ok" || text == "yes" || text == "no" || text == "cancel")
                    return text;
                return type == Android.Content.DialogButtonType.Positive ? "ok" : type == Android.Content.DialogButtonType.Negative ? "no" : "cancel";
            }

            public IEnumerable<string> Render()
            {
                if (Dialog != null)
                {
                    yield return "dialog: " + Dialog.Title;
                    foreach (var line in (Dialog.Message ?? "").Replace("\r", "").Split('\n'))
                        yield return "  " + line;
                }
                else if (Permissions != null)
                {
                    // Only the part of each permission name after its last dot is shown.
                    yield return "permission request: allow IPress to use " + string.Join(" and ", Permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1)) ) + "?";
                }
                else if (IsEnableBluetooth)
                {
                    yield return "request: IPress wants to turn on Bluetooth.";
                }
                else
                {
                    var stream = Intent.GetParcelableExtra(Android.Content.Intent.ExtraStream);
                    yield return (WantsResult ? "request: " : "opened: ") + Intent.Action + " " + (Intent.Data ?? stream) + (Intent.Type != null ? " (" + Intent.Type + ")" : "")
                        + ((Intent.Flags & Android.Content.ActivityFlags.GrantReadUriPermission) != 0 ? " granted read" : "");
                }
                yield return "  answer: " + Answers;
            }

            /// <summary>Answers with the word; null when answered, else a hint.</summary>
            public string Answer(string word)
            {
                bool yes = word == "ok" || word == "yes";
                if (Dialog != null)
                {
                    if (word == "back")
                    {
                        Dialog.Cancel();
                        return null;
                    }
                    var type = ButtonTypes.Where(t => Dialog.GetButtonText(t) != null).Cast<Android.Content.DialogButtonType?>().FirstOrDefault(t => Word(t.Value) == word);
                    if (type == null)
                        type = (yes ? new[] { Android.Content.DialogButtonType.Positive } : new[] { Android.Content.DialogButtonType.Negative, Android.Content.DialogButtonType.Neutral })
                            .Cast<Android.Content.DialogButtonType?>().FirstOrDefault(t => Dialog.GetButtonText(t.Value) != null);
                    if (type == null)
                    {
                        if (word == "cancel")
                        {
                            Dialog.Cancel();
                            return null;
                        }
                        return "answer: " + Answers;
                    }
                    Dialog.Press(type.Value);
                    return null;
                }
                if (Permissions != null)
                {
                    // One answer grants or denies all the requested permissions together.
                    DeviceScreen.AnswerPermissions(Activity, RequestCode, Permissions, yes);
                    return null;
                }
                if (WantsResult)
                {
                    // Answering yes to the Bluetooth request switches the simulated adapter on
                    // before Ok is reported.
                    if (yes && IsEnableBluetooth)
                        BluetoothAdapter.DefaultAdapter.Enable();
                    if (Activity != null)
                        DeviceScreen.SetActivityResult(Activity, RequestCode, yes ? Result.Ok : Result.Canceled, null);
                }
                return null;
            }
        }
    }
}
