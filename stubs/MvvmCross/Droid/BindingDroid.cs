// Replacement for MvvmCross's Android binding layer: BindingInflate reading local:MvxBind
// (Cirrious.MvvmCross.Binding.Droid.BindingContext) and the bindable list, spinner and adapter with
// local:MvxItemTemplate rows (Cirrious.MvvmCross.Binding.Droid.Views).
namespace Cirrious.MvvmCross.Binding.Droid.BindingContext
{
    using Android.App;
    using Android.Content;
    using Android.Views;
    using Cirrious.MvvmCross.Binding.BindingContext;

    /// <summary>
    /// Inflates a layout and binds each view's MvxBind attribute to the owner's binding context.
    /// </summary>
    public static class MvxAndroidBindingContextHelpers
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            var context = owner as Context ?? (owner as Android.Support.V4.App.Fragment)?.Activity ?? Application.Context;
            return BindingInflate(owner.BindingContext, context, resourceId, viewGroup, viewGroup != null);
        }

        internal static View BindingInflate(IMvxBindingContext bindingContext, Context context, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var inflater = LayoutInflater.From(context);
            inflater.ViewInflated = (view, attrs) =>
            {
                var text = attrs == null ? null : attrs.GetAttributeValue(null, "MvxBind");
                if (!string.IsNullOrWhiteSpace(text))
                {
                    foreach (var binding in MvxBindingEngine.Parse(view, text))
                    {
                        ((MvxBindingContext)bindingContext).Add(binding);
                    }
                }
            };
            return inflater.Inflate(resourceId, viewGroup, attachToRoot);
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using Android.Content;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    /// <summary>
    /// Rows for an ItemsSource: each row is its template inflated and bound to its item (or the
    /// item's text when there is no template); collection changes refresh the list.
    /// </summary>
    public class MvxAdapter : BaseAdapter<object>
    {
        private static readonly ConditionalWeakTable<View, MvxBindingContext> RowContexts = new ConditionalWeakTable<View, MvxBindingContext>();
        private readonly Context _context;
        private IEnumerable _itemsSource;

        public MvxAdapter(Context context)
        {
            _context = context;
        }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (_itemsSource is INotifyCollectionChanged old)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged observable)
                {
                    observable.CollectionChanged += OnCollectionChanged;
                }
                NotifyDataSetChanged();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            MvxBindingEngine.OnUiThread(NotifyDataSetChanged);
        }

        public override int Count
        {
            get { return _itemsSource == null ? 0 : _itemsSource.Cast<object>().Count(); }
        }

        public override object this[int position]
        {
            get { return GetRawItem(position); }
        }

        public object GetRawItem(int position)
        {
            return _itemsSource == null ? null : _itemsSource.Cast<object>().ElementAtOrDefault(position);
        }

        public int GetPosition(object item)
        {
            var index = 0;
            foreach (var each in _itemsSource ?? new object[0])
            {
                if (Equals(each, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = GetRawItem(position);
            if (ItemTemplateId == 0)
            {
                var text = convertView as TextView ?? new TextView(_context);
                text.Text = item == null ? "" : item.ToString();
                return text;
            }
            MvxBindingContext context;
            if (convertView == null || !RowContexts.TryGetValue(convertView, out context))
            {
                context = new MvxBindingContext();
                convertView = MvxAndroidBindingContextHelpers.BindingInflate(context, _context, ItemTemplateId, parent, false);
                RowContexts.Add(convertView, context);
            }
            context.DataContext = item;
            return convertView;
        }
    }

    /// <summary>
    /// A list bound by ItemsSource; ItemClick runs a command with the tapped item.
    /// </summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = attrs == null ? 0 : attrs.GetAttributeResourceValue(null, "MvxItemTemplate", 0) };
            base.ItemClick += (sender, e) =>
            {
                var item = Adapter.GetRawItem(e.Position);
                if (ItemClick != null && ItemClick.CanExecute(item))
                {
                    ItemClick.Execute(item);
                }
            };
        }

        public new MvxAdapter Adapter
        {
            get { return base.Adapter as MvxAdapter; }
            set { base.Adapter = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public new ICommand ItemClick { get; set; }
    }

    /// <summary>
    /// A spinner bound by ItemsSource; SelectedItem follows the choice both ways, and
    /// HandleItemSelected runs a command with the chosen item.
    /// </summary>
    public class MvxSpinner : Spinner
    {
        private object _selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = attrs == null ? 0 : attrs.GetAttributeResourceValue(null, "MvxItemTemplate", 0) };
            ItemSelected += (sender, e) =>
            {
                var item = Adapter.GetRawItem(e.Position);
                if (Equals(item, _selectedItem))
                {
                    return;
                }
                _selectedItem = item;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                if (HandleItemSelected != null && HandleItemSelected.CanExecute(item))
                {
                    HandleItemSelected.Execute(item);
                }
            };
        }

        public event EventHandler SelectedItemChanged;

        public new MvxAdapter Adapter
        {
            get { return base.Adapter as MvxAdapter; }
            set { base.Adapter = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set
            {
                Adapter.ItemsSource = value;
                Select();
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                Select();
            }
        }

        public ICommand HandleItemSelected { get; set; }

        private void Select()
        {
            var position = Adapter.GetPosition(_selectedItem);
            if (position >= 0)
            {
                SetSelection(position);
            }
        }
    }
}
