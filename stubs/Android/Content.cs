// Stand-in for Android.Content (Context, Intent, shared preferences kept in a file under the personal
// folder, receivers), Android.Content.PM/Res, Android.Util and Android.Net (Uri, connectivity).
namespace Android.Content
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.Json;
    using Android.App;
    using Android.Content.Res;
    using Android.OS;
    using Android.Views;
    using Android.Views.InputMethods;

    /// <summary>Android's Context: system services, activities, preferences.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string LayoutInflaterService = "layout_inflater";
        public virtual Resources Resources => Resources.Shared;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new InputMethodManager();
                case LocationService: return Device.Current.LocationManager;
                case LayoutInflaterService: return LayoutInflater.From(this);
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.Current.StartActivity(intent);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(name);
        }
    }

    /// <summary>A message to start an activity or open a page.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        private Bundle _extras;
        public Intent() { }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras;

        /// <summary>The activity type the intent names (not an Android member).</summary>
        public Type ComponentType { get; set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        private Bundle Put()
        {
            return _extras ?? (_extras = new Bundle());
        }

        public Intent PutExtra(string name, string value) { Put().PutString(name, value); return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    /// <summary>Android's SharedPreferences.</summary>
    public interface ISharedPreferences
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        ISharedPreferencesEditor Edit();
    }

    /// <summary>Android's SharedPreferences.Editor.</summary>
    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        bool Commit();
    }

    /// <summary>Preferences kept as a JSON map in shared_prefs/NAME.json under the personal folder, read
    /// each time a value is asked for.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly object Gate = new object();
        private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        private readonly string _path;
        private readonly List<Action<Dictionary<string, string>>> _edits = new List<Action<Dictionary<string, string>>>();

        public SharedPreferences(string name)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            _path = Path.Combine(folder, "shared_prefs", name + ".json");
        }

        private Dictionary<string, string> Read()
        {
            lock (Gate)
            {
                return File.Exists(_path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path))
                    : new Dictionary<string, string>();
            }
        }

        private string Get(string key) => Read().TryGetValue(key, out var v) ? v : null;
        public bool Contains(string key) => Read().ContainsKey(key);
        public string GetString(string key, string defValue) => Read().TryGetValue(key, out var v) ? v : defValue;
        /// <summary>
        /// Every value is stored as a string, so GetInt parses it, and a key written with PutString
        /// reads back as a number when its text is numeric. Android's GetInt throws
        /// ClassCastException for a value stored as a string.
        /// </summary>
        public int GetInt(string key, int defValue) => Get(key) is string v ? int.Parse(v, Inv) : defValue;
        public ISharedPreferencesEditor Edit() => new SharedPreferences(Path.GetFileNameWithoutExtension(_path));

        private ISharedPreferencesEditor Add(Action<Dictionary<string, string>> edit)
        {
            _edits.Add(edit);
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value) => Add(d => { if (value == null) d.Remove(key); else d[key] = value; });
        public ISharedPreferencesEditor PutInt(string key, int value) => Add(d => d[key] = value.ToString(Inv));

        /// <summary>
        /// Commit always returns true in this stub. A failed write throws from File.WriteAllText,
        /// whereas Android's commit returns false.
        /// </summary>
        public bool Commit()
        {
            lock (Gate)
            {
                var values = Read();
                _edits.ForEach(e => e(values));
                _edits.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonSerializer.Serialize(values));
                return true;
            }
        }
    }

    /// <summary>Android's BroadcastReceiver.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    public class ActivityNotFoundException : InvalidOperationException
    {
        public ActivityNotFoundException(string message)
            : base(message) { }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
    }
}

namespace Android.Content.Res
{
    using Android.Util;

    /// <summary>The app's resources: display metrics and the app's Resource class lookups.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

    }
}

namespace Android.Util
{
    /// <summary>A phone-sized display.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }

    /// <summary>Thrown when a lifecycle override does not call through to its base.</summary>
    public class SuperNotCalledException : System.Exception
    {
        public SuperNotCalledException(string message) : base(message) { }
    }

    /// <summary>A layout element's attributes; names are matched by local name, namespaces ignored.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);

        int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue);
    }
}

namespace Android.Net
{
    using Android.App;

    /// <summary>Android's Uri.</summary>
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        private sealed class StringUri : Uri
        {
            private readonly string _value;

            public StringUri(string value)
            {
                _value = value;
            }

            public override string ToString() => _value;
        }
    }

    public enum ConnectivityType
    {
        Wifi = 1,
    }

    /// <summary>Connectivity as the device reports it (connected on Wi-Fi unless told otherwise).</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Device.Current != null && Device.Current.Connected ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// These values are fixed in this stub: any network it reports is a connected, non-roaming
        /// Wi-Fi network. Android reports the network actually in use.
        /// </summary>
        public bool IsConnected => true;
        public bool IsRoaming => false;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
}
