// Stand-in for Android.App: the application, activities with their lifecycle (driven by the device),
// the manifest attributes, services, dialogs (date picker shown on the device), the action bar, and
// the lookup of the app's Resource class.
namespace Android.App
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;

    /// <summary>The application: its context, the UI thread's synchronization context and the app's
    /// Resource class.</summary>
    public class Application : Context
    {
        public static Context Context { get; internal set; }
        public static SynchronizationContext SynchronizationContext { get; internal set; }

        /// <summary>The app's Resource class; found by name when not set.</summary>
        public static Type ResourceType { get; set; }
    }

    /// <summary>An activity; the device creates it, drives its lifecycle and keeps the activity stack.</summary>
    public class Activity : Context
    {
        private FrameLayout _content;
        private LayoutInflater _inflater;
        private Window _window;
        private ActionBar _actionBar;
        private bool _stopped;
        private bool _posted;

        public Activity()
        {
            Title = GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
        }

        /// <summary>0 none, 1 created, 2 started, 3 resumed, -1 destroyed.</summary>
        internal int LifeState { get; private set; }
        public Intent Intent { get; set; }
        public virtual string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public Window Window => _window ?? (_window = new Window(this));
        public LayoutInflater LayoutInflater => _inflater ?? (_inflater = LayoutInflater.From(this));
        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));
        internal FrameLayout ContentRoot => _content ?? (_content = new FrameLayout(this) { Id = Android.Resource.Id.Content });

        public virtual void SetContentView(int layoutResID)
        {
            ContentRoot.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentRoot, true);
        }

        public virtual void SetContentView(View view)
        {
            ContentRoot.RemoveAllViews();
            ContentRoot.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => ContentRoot.FindViewById(id);

        public virtual void Finish()
        {
            IsFinishing = true;
            Device.Current.FinishActivity(this);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// The lifecycle methods are empty, and nothing checks that an override calls its base. On
        /// Android, an override of OnCreate, OnStart, OnResume, OnPause, OnStop, OnDestroy,
        /// OnRestart or OnPostCreate that skips the base call throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        /// <summary>Tells added fragments the activity's state (fragment states: 0..4).</summary>
        internal virtual void DispatchFragments(int fragmentState) { }

        /// <summary>The menu dispatch: the activity first, then its fragments.</summary>
        internal virtual bool DispatchOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

        /// <summary>Moves the activity up or down its lifecycle to the given state.</summary>
        internal void MoveTo(int target)
        {
            while (LifeState >= 0 && LifeState < target)
            {
                switch (LifeState)
                {
                    case 0:
                        // OnCreate and OnPostCreate always get null in this stub. Android passes
                        // the saved state Bundle when it recreates an activity.
                        OnCreate(null);
                        LifeState = 1;
                        DispatchFragments(1);
                        break;
                    case 1:
                        if (_stopped)
                        {
                            OnRestart();
                        }

                        OnStart();
                        LifeState = 2;
                        DispatchFragments(2);
                        DispatchFragments(3);
                        if (!_posted)
                        {
                            _posted = true;
                            OnPostCreate(null);
                        }

                        break;
                    default:
                        OnResume();
                        LifeState = 3;
                        DispatchFragments(4);
                        break;
                }
            }

            while (LifeState > target || (target < 0 && LifeState >= 0))
            {
                switch (LifeState)
                {
                    case 3:
                        DispatchFragments(3);
                        OnPause();
                        LifeState = 2;
                        break;
                    case 2:
                        DispatchFragments(2);
                        OnStop();
                        _stopped = true;
                        LifeState = 1;
                        break;
                    default:
                        DispatchFragments(0);
                        OnDestroy();
                        LifeState = -1;
                        break;
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    /// <summary>Android's Service.</summary>
    public abstract class Service : Context { }

    /// <summary>A dialog window.</summary>
    public class Dialog : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }

        /// <summary>
        /// Show and Dismiss only set IsShowing in this stub. On Android they put the dialog's
        /// window on screen and take it away.
        /// </summary>
        public virtual void Show()
        {
            IsShowing = true;
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
        }
    }

    /// <summary>The date picker: shown on the device, answered by its "date" command.</summary>
    public class DatePickerDialog : Dialog
    {
        private readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            _callBack = callBack;
            UpdateDate(year, monthOfYear, dayOfMonth);
        }

        internal DateTime Date { get; private set; }

        public void UpdateDate(int year, int monthOfYear, int dayOfMonth)
        {
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public override void Show()
        {
            base.Show();
            Device.Current.DatePicker = this;
        }

        public override void Dismiss()
        {
            base.Dismiss();
            if (Device.Current.DatePicker == this)
            {
                Device.Current.DatePicker = null;
            }
        }

        internal void Set(DateTime date)
        {
            Date = date;
            Dismiss();
            var args = new DateSetEventArgs(date.Year, date.Month - 1, date.Day);
            _callBack?.Invoke(this, args);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    /// <summary>The window's action bar: its title and home/up display.</summary>
    public class ActionBar : Java.Lang.Object
    {
        private readonly Activity _activity;
        private string _title;

        internal ActionBar(Activity activity)
        {
            _activity = activity;
        }

        public virtual string Title
        {
            get => _title ?? _activity?.Title;
            set => _title = value;
        }

        /// <summary>
        /// IsShowing stays true in this stub, which has no Hide or Show. On Android those calls
        /// change it.
        /// </summary>
        public bool IsShowing { get; private set; } = true;
        internal bool HomeAsUp { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
    }

    /// <summary>The app's Resource class read by reflection: names to values and back, per kind
    /// (id, layout, drawable...), with new ids made up for "@+id/" names it lacks.</summary>
    internal static class ResourceTable
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, int> _byName;
        private static Dictionary<string, string> _byValue;
        private static int _next = 0x7f7f0000;

        internal static void Reset()
        {
            lock (Gate)
            {
                _byName = null;
            }
        }

        private static void Ensure()
        {
            if (_byName != null)
            {
                return;
            }

            var type = Application.ResourceType ?? Discover();
            var byName = new Dictionary<string, int>();
            var byValue = new Dictionary<string, string>();
            void Add(string kind, string name, int value)
            {
                byName[kind + "/" + name] = value;
                byValue.TryAdd(kind + "/" + value, name);
            }

            foreach (var field in typeof(Android.Resource.Id).GetFields())
            {
                Add("android:id", char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1), (int)field.GetValue(null));
            }

            if (type == null)
            {
                _byName = null;
                return;
            }

            foreach (var nested in type.GetNestedTypes())
            {
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    Add(nested.Name.ToLowerInvariant(), field.Name, (int)field.GetValue(null));
                }
            }

            _byValue = byValue;
            _byName = byName;
        }

        private static Type Discover()
        {
            var mine = typeof(ResourceTable).Assembly;
            var assemblies = new List<Assembly>();
            if (Device.Current?.AppAssembly != null)
            {
                assemblies.Add(Device.Current.AppAssembly);
            }

            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != mine && !a.IsDynamic));
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                var found = types.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null && t.GetNestedType("Layout") != null);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        internal static int? Find(string kind, string name)
        {
            lock (Gate)
            {
                Ensure();
                return _byName != null && _byName.TryGetValue(kind.ToLowerInvariant() + "/" + name, out var v) ? v : (int?)null;
            }
        }

        internal static string Name(string kind, int value)
        {
            lock (Gate)
            {
                Ensure();
                return _byValue != null && _byValue.TryGetValue(kind + "/" + value, out var name) ? name : null;
            }
        }

        /// <summary>The printable name of a view id.</summary>
        internal static string IdName(int id) => id == View.NoId ? null : Name("id", id) ?? Name("android:id", id) ?? id.ToString();

        /// <summary>Resolves "@+id/x", "@id/x", "@android:id/x", "@layout/x", "@drawable/x".</summary>
        internal static int? Resolve(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@' || !reference.Contains('/'))
            {
                return null;
            }

            var slash = reference.IndexOf('/');
            var kind = reference.Substring(1, slash - 1).TrimStart('+');
            var name = reference.Substring(slash + 1);
            if (kind.StartsWith("android:"))
            {
                return Find("android:id", name);
            }

            var found = Find(kind, name);
            if (found == null && kind == "id" && reference.StartsWith("@+"))
            {
                lock (Gate)
                {
                    Ensure();
                    if (_byName != null)
                    {
                        found = _next++;
                        _byName["id/" + name] = found.Value;
                        _byValue["id/" + found.Value] = name;
                    }
                }
            }

            return found;
        }

        /// <summary>A resource file beside the running app: Resources/FOLDER/NAME.EXT (case ignored).</summary>
        internal static string File(string folder, string name, string extension)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            var path = Path.Combine(dir, name + extension);
            if (System.IO.File.Exists(path) || !Directory.Exists(dir))
            {
                return path;
            }

            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + extension, StringComparison.OrdinalIgnoreCase)) ?? path;
        }
    }
}

namespace Android
{
    /// <summary>Android's own resource ids.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }
}
