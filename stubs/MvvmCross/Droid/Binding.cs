// Replacement for MvvmCross's binding engine (Cirrious.MvvmCross.Binding): one binding follows
// PropertyChanged along a source path (A.B, Items[key]) and sets a target member; a target event
// runs a command; a target's FooChanged event (or an EditText's TextChanged) writes back.
namespace Cirrious.MvvmCross.Binding
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Input;
    using Android.App;
    using Android.Views;
    using Android.Widget;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Converters;

    /// <summary>
    /// Paths, members, value coercion and the converters found by name.
    /// </summary>
    internal static class MvxBindingEngine
    {
        private static readonly Dictionary<string, IMvxValueConverter> Converters = new Dictionary<string, IMvxValueConverter>();

        public static void LoadConverters(IEnumerable<Assembly> assemblies)
        {
            Converters.Clear();
            foreach (var type in assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var name = type.Name.EndsWith("ValueConverter") ? type.Name.Substring(0, type.Name.Length - 14)
                    : type.Name.EndsWith("Converter") ? type.Name.Substring(0, type.Name.Length - 9) : type.Name;
                Converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
            }
        }

        public static IMvxValueConverter FindConverter(string name)
        {
            IMvxValueConverter converter;
            if (!Converters.TryGetValue(name, out converter))
            {
                Mvx.Error("No value converter named {0}", name);
            }
            return converter;
        }

        /// <summary>
        /// v => v.A.B["k"] gives "A.B[k]".
        /// </summary>
        public static string PathOf(Expression body)
        {
            var parts = new List<string>();
            while (body != null && !(body is ParameterExpression))
            {
                if (body is UnaryExpression unary)
                {
                    body = unary.Operand;
                }
                else if (body is MemberExpression member)
                {
                    parts.Insert(0, "." + member.Member.Name);
                    body = member.Expression;
                }
                else if (body is MethodCallExpression call && call.Method.Name == "get_Item")
                {
                    parts.Insert(0, "[" + Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke() + "]");
                    body = call.Object;
                }
                else
                {
                    throw new ArgumentException("Unsupported binding path " + body);
                }
            }
            return parts.Count == 0 ? "." : string.Concat(parts).TrimStart('.');
        }

        /// <summary>
        /// Splits a path into member names and, for indexers, "[key]" parts.
        /// </summary>
        public static string[] Split(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Trim() == ".")
            {
                return new string[0];
            }
            return path.Trim().Replace("[", ".[").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
        }

        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        public static object Get(object source, string part, out bool found)
        {
            found = false;
            if (source == null)
            {
                return null;
            }
            try
            {
                if (part.StartsWith("["))
                {
                    var key = part.Trim('[', ']', ' ', '\'', '"');
                    var indexer = source.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                    if (indexer == null)
                    {
                        return null;
                    }
                    var keyType = indexer.GetIndexParameters()[0].ParameterType;
                    var contains = source.GetType().GetMethod("ContainsKey");
                    var typedKey = Coerce(key, keyType);
                    found = true;
                    if (contains != null && !(bool)contains.Invoke(source, new[] { typedKey }))
                    {
                        return null;
                    }
                    return indexer.GetValue(source, new[] { typedKey });
                }
                var property = FindProperty(source.GetType(), part);
                found = property != null;
                return property == null ? null : property.GetValue(source);
            }
            catch (Exception e)
            {
                Mvx.Error("Binding could not read {0}: {1}", part, e.InnerException?.Message ?? e.Message);
                return null;
            }
        }

        public static object Coerce(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return Enum.Parse(underlying, value.ToString(), true);
            }
            return System.Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
        }

        public static bool IsTrue(object value)
        {
            if (value is bool b)
            {
                return b;
            }
            if (value is string s)
            {
                return s.Length > 0;
            }
            return value != null;
        }

        /// <summary>
        /// Runs on the UI thread: at once when already there.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            var ui = Application.SynchronizationContext;
            if (ui == null || SynchronizationContext.Current == ui)
            {
                action();
            }
            else
            {
                ui.Post(_ => action(), null);
            }
        }

        /// <summary>
        /// "Text Name; Click SaveCommand, Converter=Foo, ConverterParameter=x" on a view.
        /// </summary>
        public static IEnumerable<MvxBinding> Parse(object target, string text)
        {
            foreach (var clause in text.Split(';').Select(c => c.Trim()).Where(c => c.Length > 0))
            {
                var space = clause.IndexOf(' ');
                var targetName = space < 0 ? clause : clause.Substring(0, space);
                var parts = (space < 0 ? "" : clause.Substring(space + 1)).Split(',');
                IMvxValueConverter converter = null;
                object parameter = null;
                // Only Converter and ConverterParameter are read. Any other option, such as Mode,
                // FallbackValue or TargetNullValue, is skipped without a message, unlike
                // MvvmCross, which honours them.
                foreach (var option in parts.Skip(1).Select(p => p.Split(new[] { '=' }, 2)))
                {
                    var key = option[0].Trim();
                    var value = option.Length > 1 ? option[1].Trim().Trim('\'', '"') : null;
                    if (key == "Converter")
                    {
                        converter = FindConverter(value);
                    }
                    else if (key == "ConverterParameter")
                    {
                        parameter = value;
                    }
                }
                yield return new MvxBinding(target, targetName, parts[0], converter, parameter);
            }
        }
    }

    /// <summary>
    /// One binding of a target member to a source path.
    /// </summary>
    internal sealed class MvxBinding : IDisposable
    {
        private readonly object _target;
        private readonly string _targetName;
        private readonly string[] _path;
        private readonly IMvxValueConverter _converter;
        private readonly object _parameter;
        private readonly PropertyInfo _targetProperty;
        private readonly EventInfo _targetEvent;
        private readonly List<Action> _unsubscribe = new List<Action>();
        private Delegate _targetHandler;
        private EventInfo _changedEvent;
        private object _source;
        private ICommand _command;
        private bool _updatingTarget;
        private bool _disposed;

        public MvxBinding(object target, string targetName, string sourcePath, IMvxValueConverter converter, object parameter)
        {
            _target = target;
            _targetName = targetName;
            _path = MvxBindingEngine.Split(sourcePath);
            _converter = converter;
            _parameter = parameter;
            var type = target.GetType();
            _targetProperty = targetName == "Visible" || targetName == "Hidden" ? null : MvxBindingEngine.FindProperty(type, targetName);
            if (_targetProperty == null && (targetName == "Visible" || targetName == "Hidden"))
            {
                _targetProperty = MvxBindingEngine.FindProperty(type, "Visibility");
            }
            _targetEvent = _targetProperty == null ? type.GetEvent(targetName) : null;
            var handlerName = _targetEvent != null ? nameof(OnTargetEvent) : nameof(OnTargetChanged);
            // No binding mode is read here. A target is written back whenever it has a FooChanged
            // event, and Text is written back only when the target is an EditText. In MvvmCross
            // the Mode option in the binding text can choose one-way or two-way instead.
            var changed = _targetEvent ?? (targetName == "Text" && !(target is EditText) ? null : type.GetEvent(targetName + "Changed"));
            if (changed != null && (_targetEvent != null || _targetProperty != null))
            {
                try
                {
                    _targetHandler = Delegate.CreateDelegate(changed.EventHandlerType, this, GetType().GetMethod(handlerName, BindingFlags.NonPublic | BindingFlags.Instance));
                    changed.AddEventHandler(target, _targetHandler);
                    _changedEvent = changed;
                }
                catch (ArgumentException)
                {
                    Mvx.Warning("Binding cannot listen to {0} on {1}", changed.Name, type.Name);
                }
            }
            if (_targetProperty == null && _targetEvent == null)
            {
                Mvx.Error("Binding target {0} not found on {1}", targetName, type.Name);
            }
        }

        public void SetSource(object source)
        {
            _source = source;
            Rebuild();
        }

        private void Rebuild()
        {
            if (_disposed)
            {
                return;
            }
            Unsubscribe();
            object current = _source;
            var found = true;
            foreach (var part in _path)
            {
                if (current == null)
                {
                    found = false;
                    break;
                }
                Watch(current, part);
                current = MvxBindingEngine.Get(current, part, out found);
                if (!found)
                {
                    break;
                }
            }
            UpdateTarget(found ? current : null, found);
        }

        private void Watch(object owner, string part)
        {
            if (owner is INotifyPropertyChanged notify)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part || part.StartsWith("["))
                    {
                        MvxBindingEngine.OnUiThread(Rebuild);
                    }
                };
                notify.PropertyChanged += handler;
                _unsubscribe.Add(() => notify.PropertyChanged -= handler);
            }
            if (part.StartsWith("[") && owner is INotifyCollectionChanged collection)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => MvxBindingEngine.OnUiThread(Rebuild);
                collection.CollectionChanged += handler;
                _unsubscribe.Add(() => collection.CollectionChanged -= handler);
            }
        }

        private void Unsubscribe()
        {
            foreach (var action in _unsubscribe)
            {
                action();
            }
            _unsubscribe.Clear();
        }

        private void UpdateTarget(object value, bool resolved)
        {
            try
            {
                _updatingTarget = true;
                if (_converter != null && resolved)
                {
                    value = _converter.Convert(value, _targetProperty?.PropertyType ?? typeof(object), _parameter, CultureInfo.CurrentCulture);
                }
                if (_targetEvent != null)
                {
                    SetCommand(value as ICommand);
                }
                else if (_targetProperty != null && _targetProperty.CanWrite)
                {
                    if (_targetProperty.PropertyType == typeof(ViewStates) && !(value is ViewStates))
                    {
                        value = MvxBindingEngine.IsTrue(value) != (_targetName == "Hidden") ? ViewStates.Visible : ViewStates.Gone;
                    }
                    value = MvxBindingEngine.Coerce(value, _targetProperty.PropertyType);
                    if (!Equals(_targetProperty.GetValue(_target), value))
                    {
                        _targetProperty.SetValue(_target, value);
                    }
                }
            }
            catch (Exception e)
            {
                Mvx.Error("Binding {0} on {1} failed: {2}", _targetName, _target.GetType().Name, (e.InnerException ?? e).Message);
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        private void SetCommand(ICommand command)
        {
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
            _command = command;
            if (_command != null)
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
            }
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (_targetName == "Click" && _target is View view)
            {
                MvxBindingEngine.OnUiThread(() => view.Enabled = _command == null || _command.CanExecute(null));
            }
        }

        private void OnTargetEvent(object sender, EventArgs e)
        {
            if (_command != null && _command.CanExecute(null))
            {
                _command.Execute(null);
            }
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            if (_updatingTarget || _path.Length == 0)
            {
                return;
            }
            try
            {
                object owner = _source;
                bool found = true;
                for (var i = 0; i < _path.Length - 1 && owner != null; i++)
                {
                    owner = MvxBindingEngine.Get(owner, _path[i], out found);
                }
                var property = owner == null ? null : MvxBindingEngine.FindProperty(owner.GetType(), _path[_path.Length - 1]);
                if (property == null || !property.CanWrite)
                {
                    return;
                }
                var value = _targetProperty.GetValue(_target);
                if (_converter != null)
                {
                    value = _converter.ConvertBack(value, property.PropertyType, _parameter, CultureInfo.CurrentCulture);
                }
                property.SetValue(owner, MvxBindingEngine.Coerce(value, property.PropertyType));
            }
            catch (Exception ex)
            {
                Mvx.Error("Binding could not write {0} back: {1}", string.Join(".", _path), (ex.InnerException ?? ex).Message);
            }
        }

        public void Dispose()
        {
            _disposed = true;
            Unsubscribe();
            SetCommand(null);
            if (_changedEvent != null)
            {
                _changedEvent.RemoveEventHandler(_target, _targetHandler);
            }
        }
    }
}
