// Stand-in for Android.Widget (text, edit, button, image, list and spinner views with their adapters,
// layouts) and Android.Text (Html.FromHtml, text change events).
namespace Android.Widget
{
    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Views.InputMethods;
    using Java.Lang;

    /// <summary>A text view: text, hint, change and editor-action events.</summary>
    public class TextView : View
    {
        private string _text = string.Empty;
        private IOnEditorActionListener _editorListener;

        public TextView(Context context)
            : base(context) { }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public enum BufferType
        {
            Spannable,
        }

        /// <summary>Android's TextView.OnEditorActionListener.</summary>
        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Setting a different text raises TextChanged.</summary>
        public virtual string Text
        {
            get => _text;
            set
            {
                var text = value ?? string.Empty;
                // Setting the same text again raises no TextChanged in this stub, unlike Android,
                // whose setText notifies its text watchers on every call.
                if (text == _text)
                {
                    return;
                }

                var before = _text.Length;
                _text = text;
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(text), 0, before, text.Length));
            }
        }

        public ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }
        public void SetText(ICharSequence text, BufferType type) => TextFormatted = text;
        public void SetOnEditorActionListener(IOnEditorActionListener listener) => _editorListener = listener;

        /// <summary>The keyboard's action key: the listener when set, else the EditorAction event.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (_editorListener != null)
            {
                // The listener's return value is ignored here, and no default action such as
                // moving focus or closing the keyboard follows. Android instead lets the view
                // handle the action itself when the listener returns false.
                _editorListener.OnEditorAction(this, actionCode, null);
            }
            else
            {
                EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
            }
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>An image view; keeps what it shows.</summary>
    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Drawable { get; private set; }

        /// <summary>The address a URL image helper was given.</summary>
        internal string Url { get; set; }
        public void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(bm));
        public void SetImageResource(int resId) => SetImageDrawable(new BitmapDrawable(BitmapFactory.DecodeResource(Context?.Resources, resId)));

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            Url = null;
        }

        internal string Describe() => Url != null ? "url " + Url : Drawable?.Describe();
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Android's Adapter.</summary>
    public interface IAdapter
    {
        int Count { get; }

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    /// <summary>Base of list and spinner adapters.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event EventHandler DataSetChanged;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    /// <summary>A view showing an adapter's items: item clicks and selection.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; private set; } = InvalidPosition;
        internal abstract IAdapter RawAdapter { get; }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }

            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Selects a position; a change raises ItemSelected.</summary>
        public virtual void SetSelection(int position)
        {
            if (position == SelectedItemPosition || RawAdapter == null || position < 0 || position >= RawAdapter.Count)
            {
                return;
            }

            SelectedItemPosition = position;
            // ItemSelected is raised at once and with no row view. Android instead reports the
            // selection after the next layout and passes the selected row's view.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, RawAdapter.GetItemId(position)));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
                : base(parent, view, position, id) { }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        private T _adapter;

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old)
                {
                    old.DataSetChanged -= OnDataSetChanged;
                }

                _adapter = value;
                if (value is BaseAdapter adapter)
                {
                    adapter.DataSetChanged += OnDataSetChanged;
                }

                OnDataSetChanged(this, EventArgs.Empty);
            }
        }

        internal override IAdapter RawAdapter => _adapter;
        internal virtual void OnDataSetChanged(object sender, EventArgs e) { }
    }

    /// <summary>A scrolling list; the device renders each adapter row when it prints the screen.</summary>
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private readonly List<View> _rows = new List<View>();

        protected AbsListView(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        /// <summary>
        /// The flag is ignored and nothing is drawn in this stub, unlike Android, which places the
        /// selector above or below the rows.
        /// </summary>
        public void SetDrawSelectorOnTop(bool onTop) { }

        /// <summary>Each row's view from the adapter, reusing the last one as the convert view.</summary>
        internal IList<View> RenderRows()
        {
            var count = Adapter?.Count ?? 0;
            for (var i = 0; i < count; i++)
            {
                var view = Adapter.GetView(i, i < _rows.Count ? _rows[i] : null, this);
                if (i < _rows.Count)
                {
                    _rows[i] = view;
                }
                else
                {
                    _rows.Add(view);
                }
            }

            return _rows.GetRange(0, count);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A spinner: the first item is selected once the adapter has items.</summary>
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void OnDataSetChanged(object sender, EventArgs e)
        {
            if (SelectedItemPosition == InvalidPosition && Adapter != null && Adapter.Count > 0)
            {
                Device.Current.Loop.Post(() => { if (SelectedItemPosition == InvalidPosition) SetSelection(0); }, 0);
            }
        }
    }
}

namespace Android.Text
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text.RegularExpressions;
    using Java.Lang;

    /// <summary>Text with styling spans.</summary>
    public interface ISpanned : ICharSequence
    {
    }

    /// <summary>Html.FromHtml: the text without its tags.</summary>
    public static class Html
    {
        /// <summary>
        /// Only br tags survive, as newlines. Every other tag is dropped along with its styling,
        /// and no spans are kept. Android's Html.fromHtml instead turns tags such as b, i and p
        /// into styling spans and paragraph breaks.
        /// </summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            return new Spanned(WebUtility.HtmlDecode(text));
        }

        private sealed class Spanned : Java.Lang.String, ISpanned
        {
            public Spanned(string value)
                : base(value) { }
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}
