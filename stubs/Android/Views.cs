// Stand-in for Android.Views: plain views and view groups, the layout inflater reading
// Resources/layout/NAME.xml beside the app, menu items, the window, and Android.Views.InputMethods.
namespace Android.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Util;
    using Android.Widget;

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    /// <summary>Android's ViewParent.</summary>
    public interface IViewParent
    {
    }

    /// <summary>A view: id, visibility, clicks, tag, background.</summary>
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        private static readonly IBinder Token = new Android.OS.Binder();

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context) { }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public Drawable Background { get; set; }
        /// <summary>
        /// Android gives null while a view is not attached to a window; in this stub every view
        /// returns one shared token.
        /// </summary>
        public IBinder WindowToken => Token;
        public event EventHandler Click;
        internal bool HasClick => Click != null;

        /// <summary>
        /// Android's performClick calls the listener even on a disabled view; this stub returns
        /// false for a disabled view without raising Click.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (Click == null || !Enabled)
            {
                return false;
            }

            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetBackgroundDrawable(Drawable background) => Background = background;
        /// <summary>
        /// Android returns false when the view cannot take focus; this stub always returns true.
        /// </summary>
        public virtual bool RequestFocus() => true;

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
    }

    /// <summary>A view holding child views.</summary>
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }

            child.Parent = this;
            // Android throws IndexOutOfBoundsException for an index past the child count; this
            // stub appends the child instead.
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
            {
                RemoveView(child);
            }
        }

        /// <summary>The children shown on screen (a pager shows one page, a drawer layout its open drawers).</summary>
        internal virtual IEnumerable<View> ShownChildren => _children;
        internal IReadOnlyList<View> Children => _children;

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }

            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    /// <summary>Builds views from Resources/layout/NAME.xml, NAME being the app's Resource.Layout field of
    /// the id. Element names are simple type names (the last dotted segment), searched among this
    /// assembly's views and those of ViewAssemblies.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        /// <summary>More assemblies whose views layouts may name (filled by the MvvmCross layer).</summary>
        public static List<Assembly> ViewAssemblies { get; } = new List<Assembly>();
        public Context Context { get; }

        /// <summary>Called for each view built, after its standard attributes are applied and its
        /// children built.</summary>
        public Action<View, IAttributeSet> ViewInflated { get; set; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceTable.Name("layout", resource) ?? throw new InflateException("No layout resource " + resource);
            var path = ResourceTable.File("layout", name, ".xml");
            if (!System.IO.File.Exists(path))
            {
                throw new InflateException("Layout file not found: Resources/layout/" + name + ".xml");
            }

            var top = XDocument.Load(path).Root;
            // Android throws InflateException for a merge root unless root is given and
            // attachToRoot is true; this stub adds the children to root whatever attachToRoot
            // says, and fails on a null root.
            if (top.Name.LocalName == "merge")
            {
                foreach (var element in top.Elements())
                {
                    root.AddView(Build(element));
                }

                return root;
            }

            var view = Build(top);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }

        private View Build(XElement element)
        {
            var attrs = new AttributeSet(element);
            var name = element.Name.LocalName;
            if (name == "include")
            {
                var layout = ResourceTable.Resolve(attrs.GetAttributeValue(null, "layout")) ?? throw new InflateException("Bad include");
                var included = Inflate(layout, null, false);
                // Android's include also applies the tag's visibility and layout attributes to the
                // included view; this stub applies only its id.
                var includeId = ResourceTable.Resolve(attrs.GetAttributeValue(null, "id"));
                if (includeId != null)
                {
                    included.Id = includeId.Value;
                }

                return included;
            }

            if (name == "view")
            {
                name = attrs.GetAttributeValue(null, "class");
            }

            // Android resolves unqualified tags against its own widget packages and qualified ones
            // by full class name; this stub matches only the last segment against a type's simple
            // name.
            var type = FindType(name.Substring(name.LastIndexOf('.') + 1)) ?? throw new InflateException("Error inflating class " + name);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = withAttrs != null
                ? (View)withAttrs.Invoke(new object[] { Context, attrs })
                : (View)Activator.CreateInstance(type, Context);
            Apply(view, attrs);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(child));
                }
            }

            ViewInflated?.Invoke(view, attrs);
            return view;
        }

        private static void Apply(View view, IAttributeSet attrs)
        {
            string Attr(string n) => attrs.GetAttributeValue(null, n);
            var id = ResourceTable.Resolve(Attr("id"));
            if (id != null)
            {
                view.Id = id.Value;
            }

            switch (Attr("visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }

            if (Attr("enabled") == "false")
            {
                view.Enabled = false;
            }

            if (view is TextView text)
            {
                if (Attr("text") != null)
                {
                    text.Text = Attr("text");
                }

                text.Hint = Attr("hint");
            }

            var src = ResourceTable.Resolve(Attr("src"));
            if (src != null && view is ImageView image)
            {
                image.SetImageResource(src.Value);
            }

            // Android also accepts colours and other resources here; this stub applies only
            // @drawable references and ignores any other value.
            var background = Attr("background");
            if (background != null && background.StartsWith("@drawable/"))
            {
                view.SetBackgroundDrawable(new BitmapDrawable(BitmapFactory.DecodeResource(view.Context?.Resources ?? Android.Content.Res.Resources.Shared, ResourceTable.Resolve(background) ?? 0)));
            }
        }

        private static Type FindType(string simpleName)
        {
            lock (Types)
            {
                if (Types.TryGetValue(simpleName, out var known))
                {
                    return known;
                }

                foreach (var assembly in new[] { typeof(View).Assembly }.Concat(ViewAssemblies.ToList()))
                {
                    foreach (var type in assembly.GetExportedTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        Types.TryAdd(type.Name, type);
                    }
                }

                return Types.TryGetValue(simpleName, out known) ? known : null;
            }
        }

        /// <summary>The attributes of one layout element, looked up by local name.</summary>
        private sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            private readonly List<XAttribute> _attributes;

            public AttributeSet(XElement element)
            {
                _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }


            /// <summary>
            /// Android matches both the namespace and the name; this stub ignores namespaceUri and
            /// returns the first attribute with that local name.
            /// </summary>
            public string GetAttributeValue(string namespaceUri, string name) =>
                _attributes.FirstOrDefault(a => a.Name.LocalName == name)?.Value;

            public int GetAttributeResourceValue(string namespaceUri, string attribute, int defaultValue) =>
                ResourceTable.Resolve(GetAttributeValue(namespaceUri, attribute)) ?? defaultValue;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message)
            : base(message) { }
    }

    /// <summary>Android's MenuItem.</summary>
    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>A key event (never raised here).</summary>
    public class KeyEvent : Java.Lang.Object { }

    /// <summary>The activity's window: its background and content.</summary>
    public class Window : Java.Lang.Object
    {
        private readonly Activity _activity;

        internal Window(Activity activity)
        {
            _activity = activity;
        }

        public Drawable Background { get; private set; }
        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
    }
}

namespace Android.Views.InputMethods
{
    using Android.OS;

    public enum ImeAction
    {
        Go = 2,
        Next = 5,
        Done = 6,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
    }

    /// <summary>The soft keyboard: there is none, so hiding it does nothing.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
