// Stand-in for Android.OS: Bundle (a typed key/value map), Handler and Looper posting to the device's
// one UI thread, and binder tokens.
namespace Android.OS
{
    using System;
    using System.Collections.Generic;
    using Android.App;

    /// <summary>A key/value map carried by intents and saved state.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Bundle() { }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public ICollection<string> KeySet() => new List<string>(_values.Keys);
        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutAll(Bundle other)
        {
            if (other != null)
            {
                foreach (var pair in other._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public string GetString(string key) => GetString(key, null);

        public string GetString(string key, string defaultValue) =>
            _values.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => _values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }

    /// <summary>Android's Looper: only the main one exists, the device's UI thread.</summary>
    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Device.Current != null && Device.Current.IsUiThread ? MainLooper : null;
    }

    /// <summary>Posts work to the UI thread, at once or after a delay.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }

        public bool Post(Action action)
        {
            Device.Current.Loop.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.Current.Loop.Post(action, delayMillis);
            return true;
        }
    }

    /// <summary>Android's IBinder (window tokens).</summary>
    public interface IBinder
    {
    }

    /// <summary>A binder object.</summary>
    public class Binder : Java.Lang.Object, IBinder { }
}
