// The device engine (not an Android type): plays the phone for the app. It owns the UI thread and the
// activity stack, runs the commands of the start program and tests, waits until the app is idle, and
// prints the screen; the other stand-ins report toasts, dialogs, progress, pages and push through it.
namespace Android.App
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using Android.Content;
    using Android.Gms.Maps;
    using Android.Locations;
    using Android.Support.V4.View;
    using Android.Support.V4.Widget;
    using Android.Support.V7.App;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using DK.Ostebaronen.Droid.ViewPagerIndicator;

    /// <summary>Counts the app's web requests in flight, so the device waits for their answers.</summary>
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int InFlight;

        static HttpWatch()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        public static void Ensure()
        {
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref InFlight);
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref InFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }

    /// <summary>The phone: Start, Run a command line, read the Screen, Stop.</summary>
    public sealed class Device
    {
        private readonly object _gate = new object();
        private readonly List<Activity> _stack = new List<Activity>();
        private readonly List<DeviceDialog> _dialogs = new List<DeviceDialog>();
        private readonly List<string> _toasts = new List<string>();
        private readonly List<string> _pages = new List<string>();
        private readonly List<string> _notes = new List<string>();
        private int _pageCursor;

        private Device(string dataDir, Assembly appAssembly)
        {
            DataDir = dataDir;
            AppAssembly = appAssembly;
            Loop = new UiLoop(ReportError);
        }

        public static Device Current { get; private set; }
        public string DataDir { get; }
        public Assembly AppAssembly { get; }

        /// <summary>Whether the network reports connected (true unless a test says otherwise).</summary>
        public bool Connected { get; set; } = true;

        public Activity TopActivity
        {
            get
            {
                lock (_gate)
                {
                    return _stack.LastOrDefault();
                }
            }
        }

        public IReadOnlyList<DeviceDialog> Dialogs { get { lock (_gate) { return _dialogs.ToList(); } } }

        /// <summary>The progress or HUD text shown, null when none is.</summary>
        public string Progress { get; private set; }

        /// <summary>What the camera is shown: the next barcode read returns it (the "scan" command).</summary>
        public string NextScan { get; set; }
        public string GcmRegistrationId { get; internal set; }
        public IReadOnlyList<string> HubTags { get; internal set; }
        internal UiLoop Loop { get; }
        internal DatePickerDialog DatePicker { get; set; }
        internal LocationManager LocationManager { get; } = new LocationManager();
        internal List<GoogleMap> Maps { get; } = new List<GoogleMap>();
        internal Gcm.GcmServiceBase GcmService { get; set; }

        /// <summary>Gives the app DATADIR as its personal folder (HOME), starts the UI thread and the
        /// MainLauncher activity, and waits until the app is idle.</summary>
        public static Device Start(string dataDir, Assembly appAssembly = null)
        {
            Current?.Stop();
            HttpWatch.Ensure();
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dataDir);
            var device = new Device(dataDir, appAssembly ?? FindAppAssembly());
            Current = device;
            ResourceTable.Reset();
            device.Loop.Invoke(() =>
            {
                Application.SynchronizationContext = device.Loop;
                Application.Context = new Application();
                var launcher = Launcher(device.AppAssembly) ?? throw new InvalidOperationException("No activity has MainLauncher = true.");
                device.StartActivity(new Intent(Application.Context, launcher));
            });
            device.WaitIdle();
            return device;
        }

        /// <summary>The start program: --data DIR, then one command a line from standard input, each
        /// answered by the screen.</summary>
        public static int RunConsole(string[] args, Assembly appAssembly)
        {
            var index = Array.IndexOf(args, "--data");
            var data = index >= 0 && index + 1 < args.Length
                ? args[index + 1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "SolroNixDevice");
            var device = Start(data, appAssembly);
            Console.WriteLine(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine();
                    Console.WriteLine(device.Run(line));
                }
            }

            device.Stop();
            return 0;
        }

        /// <summary>Ends the UI thread; a new device can be started afterwards.</summary>
        public void Stop()
        {
            if (Current == this)
            {
                Current = null;
                Application.Context = null;
                Application.SynchronizationContext = null;
            }

            Loop.Stop();
        }

        /// <summary>Runs one command line, waits until the app is idle and returns the screen.</summary>
        public string Run(string command)
        {
            var line = (command ?? string.Empty).Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "":
                    case "screen":
                        break;
                    case "quit":
                        Stop();
                        return string.Empty;
                    case "wait":
                        Thread.Sleep(int.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    case "scan":
                        NextScan = rest;
                        break;
                    default:
                        Loop.Invoke(() => Execute(verb, rest));
                        break;
                }
            }
            catch (Exception e) when (e is CommandError || e is FormatException)
            {
                Note("Error: " + e.Message);
            }
            catch (Exception e)
            {
                ReportError(e);
            }

            WaitIdle();
            return Screen();
        }

        /// <summary>The screen as text; toasts, pages and errors are shown once.</summary>
        public string Screen()
        {
            string text = null;
            Loop.Invoke(() => text = BuildScreen());
            return text;
        }

        public void Post(Action action) => Loop.Post(action, 0);

        /// <summary>A shown view by id name or by its text (call on the UI thread).</summary>
        public View FindView(string idOrText) => ById(idOrText) ?? ByText(idOrText, true) ?? ByText(idOrText, false);

        /// <summary>Waits until the UI queue is empty and no work has run for 300 ms (20 s at most).</summary>
        public void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            long quietSince = 0, lastRun = -1;
            while (clock.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(25);
                var run = Loop.Executed;
                if (Loop.Busy(2000) || ThreadPool.PendingWorkItemCount > 0 || HttpWatch.InFlight > 0 || run != lastRun)
                {
                    quietSince = clock.ElapsedMilliseconds;
                }
                else if (clock.ElapsedMilliseconds - quietSince >= 300)
                {
                    return;
                }

                lastRun = run;
            }
        }

        public void ShowToast(string text)
        {
            lock (_gate)
            {
                _toasts.Add(text);
                _notes.Add("Toast: " + text);
            }
        }

        /// <summary>Shows a dialog; tapping one of its buttons (or "back", with null) dismisses it and
        /// calls onButton on the UI thread.</summary>
        public DeviceDialog ShowDialog(string title, string message, IEnumerable<string> buttons, Action<string> onButton)
        {
            var dialog = new DeviceDialog(this, title, message, buttons, onButton);
            lock (_gate)
            {
                _dialogs.Add(dialog);
            }

            return dialog;
        }

        internal void RemoveDialog(DeviceDialog dialog)
        {
            lock (_gate)
            {
                _dialogs.Remove(dialog);
            }
        }

        public void ShowProgress(string text) => Progress = text ?? string.Empty;
        public void HideProgress() => Progress = null;

        public void OpenPage(string url)
        {
            lock (_gate)
            {
                _pages.Add(url);
            }
        }

        public string TakeScan()
        {
            var scan = NextScan;
            NextScan = null;
            return scan;
        }

        public void ReportError(Exception e)
        {
            Console.Error.WriteLine(e);
            Note("Error: " + e.GetType().Name + ": " + e.Message);
        }

        private void Note(string line)
        {
            lock (_gate)
            {
                _notes.Add(line);
            }
        }

        internal void StartActivity(Intent intent)
        {
            // A VIEW intent with data is only recorded as a browser page, which is printed once on
            // the next screen, instead of being handed to another app.
            if (intent.Action == Intent.ActionView && intent.Data != null)
            {
                OpenPage(intent.Data.ToString());
                return;
            }

            // Only an intent that names an activity type starts an activity here. Android also
            // matches an implicit intent against installed apps' intent filters and throws
            // ActivityNotFoundException only when none matches.
            var type = intent.ComponentType ?? throw new ActivityNotFoundException("No activity handles " + intent.Action);
            Loop.Post(() => Launch(type, intent), 0);
        }

        internal void FinishActivity(Activity activity)
        {
            Loop.Post(
                () =>
                {
                    if (!_stack.Contains(activity))
                    {
                        return;
                    }

                    var wasTop = activity == TopActivity;
                    activity.MoveTo(2);
                    lock (_gate)
                    {
                        _stack.Remove(activity);
                    }

                    if (wasTop)
                    {
                        TopActivity?.MoveTo(3);
                    }

                    activity.MoveTo(-1);
                },
                0);
        }

        private void Launch(Type type, Intent intent)
        {
            // ClearTask empties the whole stack here whatever other flags are set. Android honours
            // it only together with FLAG_ACTIVITY_NEW_TASK, which this stub's ActivityFlags does
            // not define.
            var clear = (intent.Flags & ActivityFlags.ClearTask) != 0
                ? 0
                : (intent.Flags & ActivityFlags.ClearTop) != 0 ? _stack.FindIndex(a => a.GetType() == type) : -1;
            if (clear >= 0)
            {
                foreach (var old in _stack.Skip(clear).Reverse().ToList())
                {
                    Destroy(old);
                }
            }

            var previous = TopActivity;
            previous?.MoveTo(2);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (_gate)
            {
                _stack.Add(activity);
            }

            activity.MoveTo(3);
            if (previous != null && _stack.Contains(previous))
            {
                previous.MoveTo(1);
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Destroy(previous);
                }
            }
        }

        private void Destroy(Activity activity)
        {
            lock (_gate)
            {
                _stack.Remove(activity);
            }

            activity.MoveTo(-1);
        }

        private static Assembly FindAppAssembly()
        {
            var entry = Assembly.GetEntryAssembly();
            var candidates = new List<Assembly> { entry };
            foreach (var name in entry?.GetReferencedAssemblies() ?? new AssemblyName[0])
            {
                try
                {
                    candidates.Add(Assembly.Load(name));
                }
                catch (Exception) { }
            }

            return candidates.FirstOrDefault(a => a != null && Launcher(a) != null) ?? entry;
        }

        private static Type Launcher(Assembly assembly)
        {
            try
            {
                return assembly?.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            }
            catch (ReflectionTypeLoadException)
            {
                return null;
            }
        }

        private void Execute(string verb, string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var first = parts.Length > 0 ? parts[0] : string.Empty;
            var second = parts.Length > 1 ? parts[1] : string.Empty;
            switch (verb)
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    Require<TextView>(first).Text = second;
                    break;
                case "key":
                    Require<TextView>(first).OnEditorAction((ImeAction)Enum.Parse(typeof(ImeAction), second, true));
                    break;
                case "item":
                    var position = int.Parse(second, CultureInfo.InvariantCulture);
                    var adapterView = Require<AdapterView>(first);
                    if (adapterView is Spinner spinner)
                    {
                        spinner.SetSelection(position);
                    }
                    else
                    {
                        ClickRow(adapterView, position);
                    }

                    break;
                case "refresh":
                    (rest.Length > 0 ? Require<SwipeRefreshLayout>(rest) : Shown(Root).OfType<SwipeRefreshLayout>().FirstOrDefault()
                        ?? throw new CommandError("No pull-to-refresh on screen")).PullToRefresh();
                    break;
                case "tab":
                    var pager = Shown(Root).OfType<ViewPager>().FirstOrDefault() ?? throw new CommandError("No tabs on screen");
                    pager.CurrentItem = int.Parse(rest, CultureInfo.InvariantCulture);
                    break;
                case "menu":
                    Menu(rest);
                    break;
                case "home":
                    (TopActivity ?? throw new CommandError("No activity")).DispatchOptionsItemSelected(new MenuItem(Android.Resource.Id.Home));
                    break;
                case "back":
                    Back();
                    break;
                case "date":
                    (DatePicker ?? throw new CommandError("No date picker is open")).Set(DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case "location":
                    var location = new Location(LocationManager.GpsProvider)
                    {
                        Latitude = double.Parse(first, CultureInfo.InvariantCulture),
                        Longitude = double.Parse(second, CultureInfo.InvariantCulture),
                        Accuracy = 10,
                        Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    };
                    LocationManager.Deliver(location);
                    Maps.ToList().ForEach(m => m.DeliverMyLocation(location));
                    break;
                case "push":
                    var intent = new Intent();
                    foreach (var pair in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var eq = pair.IndexOf('=');
                        intent.PutExtra(eq < 0 ? pair : pair.Substring(0, eq), eq < 0 ? string.Empty : pair.Substring(eq + 1));
                    }

                    (GcmService ?? throw new CommandError("No push service is registered")).Deliver(Application.Context, intent);
                    Note("Push: delivered " + rest);
                    break;
                default:
                    throw new CommandError("Unknown command: " + verb);
            }
        }

        private View Root => TopActivity?.ContentRoot;

        private static IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                yield break;
            }

            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in group.ShownChildren.ToList())
                {
                    foreach (var shown in Shown(child))
                    {
                        yield return shown;
                    }
                }
            }
        }

        internal static IEnumerable<View> All(View view)
        {
            yield return view;
            foreach (var child in (view as ViewGroup)?.Children.ToList() ?? new List<View>())
            {
                foreach (var inner in All(child))
                {
                    yield return inner;
                }
            }
        }

        private View ById(string name) =>
            Shown(Root).FirstOrDefault(v => ResourceTable.IdName(v.Id) == name)
            ?? Shown(Root).FirstOrDefault(v => string.Equals(ResourceTable.IdName(v.Id), name, StringComparison.OrdinalIgnoreCase));

        private View ByText(string text, bool exact) =>
            Shown(Root).OfType<TextView>().FirstOrDefault(t => exact
                ? t.Text.Trim() == text || (t.Text.Length == 0 && t.Hint == text)
                : t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

        private T Require<T>(string idOrText) where T : View =>
            (ById(idOrText) ?? ByText(idOrText, true)) as T ?? throw new CommandError("No " + typeof(T).Name + " '" + idOrText + "' on screen");

        private static List<string> Texts(View view) =>
            Shown(view).OfType<TextView>().Select(t => Flat(t.Text)).Where(t => t.Length > 0).ToList();

        private static string Flat(string text) => (text ?? string.Empty).Replace("\r", string.Empty).Replace('\n', ' ').Trim();

        private void Tap(string target)
        {
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase))
                    ?? throw new CommandError("The dialog has no button '" + target + "'");
                dialog.Press(button);
                return;
            }

            var view = ById(target) ?? ByText(target, true);
            if (view == null && TapRow(target, true))
            {
                return;
            }

            view = view ?? ByText(target, false);
            if (view == null && TapRow(target, false))
            {
                return;
            }

            for (var v = view ?? throw new CommandError("No view or text '" + target + "' on screen"); v != null; v = v.Parent as View)
            {
                if (v.HasClick)
                {
                    v.PerformClick();
                    return;
                }
            }

            throw new CommandError("'" + target + "' is not clickable");
        }

        private bool TapRow(string text, bool exact)
        {
            foreach (var list in Shown(Root).OfType<AbsListView>())
            {
                var rows = list.RenderRows();
                for (var i = 0; i < rows.Count; i++)
                {
                    if (Texts(rows[i]).Any(t => exact ? t == text : t.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        ClickRow(list, i);
                        return true;
                    }
                }
            }

            return false;
        }

        private static void ClickRow(AdapterView view, int position)
        {
            var list = view as AbsListView;
            var rows = list?.RenderRows();
            if (rows == null || position < 0 || position >= rows.Count)
            {
                throw new CommandError("No row " + position);
            }

            list.PerformItemClick(rows[position], position, list.Adapter.GetItemId(position));
        }

        private void Menu(string entry)
        {
            var drawers = All(Root).OfType<DrawerLayout>().FirstOrDefault()?.Drawers ?? throw new CommandError("No drawer on screen");
            var list = drawers.SelectMany(All).OfType<AbsListView>().FirstOrDefault() ?? throw new CommandError("No list in the drawer");
            var rows = list.RenderRows();
            var position = int.TryParse(entry, out var n) ? n : rows.ToList().FindIndex(r => Texts(r).Any(t => string.Equals(t, entry, StringComparison.OrdinalIgnoreCase)));
            ClickRow(list, position >= 0 ? position : throw new CommandError("No menu entry '" + entry + "'"));
        }

        private void Back()
        {
            var dialog = Dialogs.LastOrDefault();
            if (DatePicker != null)
            {
                DatePicker.Dismiss();
            }
            else if (dialog != null)
            {
                dialog.Press(null);
            }
            else
            {
                (TopActivity ?? throw new CommandError("No activity")).OnBackPressed();
            }
        }

        private string BuildScreen()
        {
            var screen = new StringBuilder();
            var top = TopActivity;
            screen.AppendLine("Activity: " + (top?.GetType().Name ?? "(none)"));
            if (top != null)
            {
                var bar = top is AppCompatActivity compat ? compat.SupportActionBar : top.ActionBar;
                var home = bar.HomeAsUp ? " [home]" : string.Empty;
                screen.AppendLine(bar.IsShowing ? "Title: " + bar.Title + home : "Title: (hidden)");
                Print(top.ContentRoot, screen, string.Empty);
            }

            lock (_gate)
            {
                foreach (var dialog in _dialogs)
                {
                    screen.AppendLine("Dialog: " + dialog.Title + " | " + Flat(dialog.Message) + " " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
                }

                if (DatePicker != null)
                {
                    screen.AppendLine("DatePicker: " + DatePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }

                if (Progress != null)
                {
                    screen.AppendLine("Progress: " + Progress);
                }

                _pages.Skip(_pageCursor).ToList().ForEach(p => screen.AppendLine("Browser: " + p));
                _pageCursor = _pages.Count;
                if (HubTags != null)
                {
                    screen.AppendLine("Push tags: " + string.Join(", ", HubTags));
                }

                _notes.ForEach(n => screen.AppendLine(n));
                _notes.Clear();
            }

            return screen.ToString().TrimEnd();
        }

        private static string Label(View view) => view.GetType().Name + (view.Id == View.NoId ? string.Empty : " #" + ResourceTable.IdName(view.Id));

        private static void Print(View view, StringBuilder screen, string indent)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }

            void Line(string text) => screen.AppendLine(indent + text);
            switch (view)
            {
                case TabPageIndicator tabs:
                    var adapter = tabs.Pager?.Adapter;
                    if (adapter != null)
                    {
                        Line(Label(tabs) + ": " + string.Join(" | ", Enumerable.Range(0, adapter.Count)
                            .Select(i => i == tabs.Pager.CurrentItem ? "[" + adapter.GetPageTitle(i) + "]" : adapter.GetPageTitle(i))));
                    }

                    break;
                case MapView mapView:
                    Line(Label(mapView) + ": " + (mapView.MapOrNull?.Describe(indent + "  ") ?? "(no map)"));
                    break;
                case AbsListView list:
                    var rows = list.RenderRows();
                    Line(Label(list) + ": " + rows.Count + " rows");
                    for (var i = 0; i < rows.Count; i++)
                    {
                        Line("  [" + i + "] " + string.Join(" | ", Texts(rows[i])));
                    }

                    break;
                case Spinner spinner:
                    var count = spinner.Adapter?.Count ?? 0;
                    var choices = Enumerable.Range(0, count).Select(i => string.Join(" ", Texts(spinner.Adapter.GetView(i, null, spinner)))).ToList();
                    var chosen = spinner.SelectedItemPosition >= 0 && spinner.SelectedItemPosition < count ? choices[spinner.SelectedItemPosition] : "(none)";
                    Line(Label(spinner) + ": " + chosen + " (" + count + " choices: " + string.Join(" | ", choices) + ")");
                    break;
                case TextView text:
                    var shown = Flat(text.Text);
                    if (shown.Length == 0 && !string.IsNullOrEmpty(text.Hint))
                    {
                        shown = "(" + text.Hint + ")";
                    }

                    if (shown.Length > 0 || text.Id != View.NoId)
                    {
                        Line(Label(text) + ": " + shown + (text.Enabled ? string.Empty : " (disabled)"));
                    }

                    break;
                case ImageView image:
                    if (image.Id != View.NoId)
                    {
                        Line(Label(image) + ": " + (image.Describe() ?? "(empty)"));
                    }

                    break;
                case DrawerLayout drawerLayout:
                    foreach (var child in drawerLayout.ShownChildren.ToList())
                    {
                        if (child != drawerLayout.GetChildAt(0))
                        {
                            Line("Drawer:");
                            Print(child, screen, indent + "  ");
                        }
                        else
                        {
                            Print(child, screen, indent);
                        }
                    }

                    break;
                case ViewGroup group:
                    foreach (var child in group.ShownChildren.ToList())
                    {
                        Print(child, screen, indent);
                    }

                    break;
            }
        }

        /// <summary>A command the screen cannot carry out.</summary>
        private sealed class CommandError : Exception
        {
            public CommandError(string message)
                : base(message)
            {
            }
        }

        private sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId)
            {
                ItemId = itemId;
            }

            public int ItemId { get; }
        }
    }

    /// <summary>A dialog shown on the device by the dialogs stand-in.</summary>
    public sealed class DeviceDialog
    {
        private readonly Device _device;
        private readonly Action<string> _onButton;

        internal DeviceDialog(Device device, string title, string message, IEnumerable<string> buttons, Action<string> onButton)
        {
            _device = device;
            Title = title;
            Message = message;
            Buttons = (buttons ?? new string[0]).ToList();
            _onButton = onButton;
        }

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Closes the dialog without calling back.</summary>
        public void Dismiss() => _device.RemoveDialog(this);

        internal void Press(string button)
        {
            Dismiss();
            if (_onButton != null)
            {
                _device.Post(() => _onButton(button));
            }
        }
    }
}
