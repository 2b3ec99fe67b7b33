// Stand-in for Android.OS: Bundle (a typed key/value map), Handler posting to the device's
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

        public ICollection<string> KeySet() => new List<string>(_values.Keys);

        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => GetString(key, null);

        public string GetString(string key, string defaultValue) =>
            _values.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
    }

    /// <summary>Posts work to the UI thread, at once or after a delay.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler() { }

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
