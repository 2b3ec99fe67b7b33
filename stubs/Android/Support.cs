// Stand-in for the Android support libraries: v4 fragments (manager, transactions, back stack, pager
// adapter), ViewPager, DrawerLayout, SwipeRefreshLayout; v7 AppCompatActivity, its action bar, the drawer
// toggle and Toolbar; and ViewPagerIndicator's TabPageIndicator.
namespace Android.Support.V4.App
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.View;
    using Android.Views;

    /// <summary>A fragment; its manager moves it through its lifecycle (states 0 none, 1 created,
    /// 2 view created, 3 started, 4 resumed).</summary>
    public class Fragment : Java.Lang.Object
    {
        private FragmentManager _child;
        internal int State { get; set; }
        internal FragmentManager Manager { get; set; }
        internal FragmentManager ChildManagerOrNull => _child;
        internal int ContainerId { get; set; }
        internal bool MenuVisible { get; private set; } = true;
        internal bool Resumed { get; set; }
        internal Dictionary<int, int> SavedPages { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public FragmentManager ChildFragmentManager => _child ?? (_child = new FragmentManager(null, this, State));
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public bool HasOptionsMenu { get; set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public virtual void SetMenuVisibility(bool menuVisible) => MenuVisible = menuVisible;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public virtual void OnAttach(Context context)
        {
            if (context is Activity activity)
            {
                OnAttach(activity);
            }
        }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() => Resumed = true;
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnLowMemory() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    /// <summary>An activity hosting support fragments; back pops its fragment back stack first.</summary>
    public class FragmentActivity : Activity
    {
        private FragmentManager _fragments;
        public FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new FragmentManager(this, null, 0));

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        internal override void DispatchFragments(int fragmentState) => SupportFragmentManager.MoveTo(fragmentState);

        internal override bool DispatchOptionsItemSelected(IMenuItem item) =>
            base.DispatchOptionsItemSelected(item) || SupportFragmentManager.DispatchOptionsItemSelected(item);
    }

    /// <summary>Runs fragment transactions (posted to the UI thread, as on Android) and keeps the back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly List<List<(bool Added, Fragment Fragment)>> _backStack = new List<List<(bool, Fragment)>>();
        private readonly List<Action> _pending = new List<Action>();
        private int _state;

        internal FragmentManager(FragmentActivity activity, Fragment parent, int state)
        {
            _activity = activity;
            ParentFragment = parent;
            _state = state;
        }

        public event EventHandler BackStackChanged;
        internal List<Fragment> Added { get; } = new List<Fragment>();
        internal Fragment ParentFragment { get; }
        private FragmentActivity Host => _activity ?? ParentFragment.Activity;
        public int BackStackEntryCount => _backStack.Count;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        /// <summary>
        /// Only added fragments are searched; the support library also finds a fragment that was
        /// removed onto the back stack and is still active.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag);
        public void PopBackStack() => Enqueue(() => Pop());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return Pop();
        }

        public bool ExecutePendingTransactions()
        {
            var any = false;
            while (_pending.Count > 0)
            {
                var next = _pending[0];
                _pending.RemoveAt(0);
                next();
                any = true;
            }

            return any;
        }

        internal void Enqueue(Action operation)
        {
            _pending.Add(operation);
            Device.Current.Loop.Post(() => ExecutePendingTransactions(), 0);
        }

        internal void Execute(FragmentTransaction transaction)
        {
            var record = new List<(bool, Fragment)>();
            foreach (var op in transaction.Ops)
            {
                if (op.Kind == FragmentTransaction.Replace_)
                {
                    foreach (var old in Added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                    {
                        Remove(old, transaction.BackStack);
                        record.Add((false, old));
                    }
                }

                if (op.Kind == FragmentTransaction.Remove_)
                {
                    Remove(op.Fragment, transaction.BackStack);
                    record.Add((false, op.Fragment));
                }
                else
                {
                    op.Fragment.ContainerId = op.ContainerId;
                    op.Fragment.Tag = op.Tag ?? op.Fragment.Tag;
                    Add(op.Fragment);
                    record.Add((true, op.Fragment));
                }
            }

            if (transaction.BackStack)
            {
                _backStack.Add(record);
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool Pop()
        {
            if (_backStack.Count == 0)
            {
                return false;
            }

            var record = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            for (var i = record.Count - 1; i >= 0; i--)
            {
                if (record[i].Added)
                {
                    Remove(record[i].Fragment, false);
                }
                else
                {
                    Add(record[i].Fragment);
                }
            }

            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void Add(Fragment fragment)
        {
            // A fragment that is already added is skipped without error here; the support library
            // throws IllegalStateException "Fragment already added".
            if (!Added.Contains(fragment))
            {
                Added.Add(fragment);
                fragment.Manager = this;
                MoveFragment(fragment, _state);
            }
        }

        private void Remove(Fragment fragment, bool keep)
        {
            Added.Remove(fragment);
            MoveFragment(fragment, keep ? 1 : 0);
        }

        internal void MoveTo(int state)
        {
            _state = state;
            foreach (var fragment in Added.ToList())
            {
                MoveFragment(fragment, state);
            }

            if (state == 0)
            {
                foreach (var kept in _backStack.SelectMany(r => r).Where(e => !e.Added).Select(e => e.Fragment))
                {
                    MoveFragment(kept, 0);
                }
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var fragment in Added.ToList().Where(f => f.State > 0))
            {
                if ((fragment.HasOptionsMenu && fragment.MenuVisible && fragment.OnOptionsItemSelected(item))
                    || fragment.ChildManagerOrNull?.DispatchOptionsItemSelected(item) == true)
                {
                    return true;
                }
            }

            return false;
        }

        private ViewGroup Container(int id) => (ParentFragment != null ? ParentFragment.View?.FindViewById(id) : _activity.FindViewById(id)) as ViewGroup;

        private static IEnumerable<ViewPager> Pagers(View view) => Device.All(view).OfType<ViewPager>().Where(p => p.Id != View.NoId);

        private void MoveFragment(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case 0:
                        f.Activity = Host;
                        f.OnAttach((Context)Host);
                        f.OnCreate(null);
                        break;
                    case 1:
                        var container = f.ContainerId == 0 ? null : Container(f.ContainerId)
                            ?? throw new ArgumentException("No view found for id " + ResourceTable.IdName(f.ContainerId) + " for fragment " + f.GetType().Name);
                        f.View = f.OnCreateView(LayoutInflater.From(Host), container, null);
                        if (f.View != null)
                        {
                            container?.AddView(f.View);
                            f.OnViewCreated(f.View, null);
                        }

                        f.OnActivityCreated(null);
                        foreach (var pager in Pagers(f.View).Where(p => f.SavedPages?.ContainsKey(p.Id) == true))
                        {
                            pager.CurrentItem = f.SavedPages[pager.Id];
                        }

                        break;
                    case 2:
                        f.OnStart();
                        break;
                    default:
                        // As on Android, an OnResume that does not call through to its base fails.
                        f.Resumed = false;
                        f.OnResume();
                        if (!f.Resumed)
                        {
                            throw new Android.Util.SuperNotCalledException("Fragment " + f.GetType().Name + " did not call through to super.onResume()");
                        }

                        break;
                }

                f.State++;
                f.ChildManagerOrNull?.MoveTo(f.State);
            }

            while (f.State > target)
            {
                f.ChildManagerOrNull?.MoveTo(f.State - 1);
                switch (f.State)
                {
                    case 4:
                        f.OnPause();
                        break;
                    case 3:
                        f.OnStop();
                        break;
                    case 2:
                        // As Android keeps a view's state for its return, each pager with an id keeps its page.
                        f.SavedPages = Pagers(f.View).ToDictionary(p => p.Id, p => p.CurrentItem);
                        f.OnDestroyView();
                        (f.View?.Parent as ViewGroup)?.RemoveView(f.View);
                        f.View = null;
                        break;
                    default:
                        f.OnDestroy();
                        f.OnDetach();
                        f.Activity = null;
                        break;
                }

                f.State--;
            }
        }
    }

    /// <summary>A set of fragment operations committed together.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        internal const int Add_ = 0, Replace_ = 1, Remove_ = 2;
        private readonly FragmentManager _manager;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        internal List<(int Kind, int ContainerId, Fragment Fragment, string Tag)> Ops { get; } = new List<(int, int, Fragment, string)>();
        internal bool BackStack { get; private set; }

        private FragmentTransaction Op(int kind, int containerId, Fragment fragment, string tag)
        {
            Ops.Add((kind, containerId, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(Add_, containerViewId, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(Replace_, containerViewId, fragment, null);

        /// <summary>
        /// The name is ignored.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            BackStack = true;
            return this;
        }

        public int Commit()
        {
            _manager.Enqueue(() => _manager.Execute(this));
            // Always 0 here; the library returns the back stack entry's id when AddToBackStack was
            // called and a negative number otherwise, and it throws when a transaction is
            // committed twice.
            return 0;
        }
    }

    /// <summary>A pager adapter whose pages are fragments added to the given manager in the pager.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        private FragmentTransaction _transaction;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;
        public override void StartUpdate(ViewGroup container) { }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                (_transaction ?? (_transaction = _manager.BeginTransaction())).Add(container.Id, fragment, tag);
            }

            if (fragment != _primary)
            {
                fragment.SetMenuVisibility(false);
                fragment.UserVisibleHint = false;
            }

            return fragment;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = @object as Fragment;
            if (fragment != _primary)
            {
                if (_primary != null)
                {
                    _primary.SetMenuVisibility(false);
                    _primary.UserVisibleHint = false;
                }

                if (fragment != null)
                {
                    fragment.SetMenuVisibility(true);
                    fragment.UserVisibleHint = true;
                }

                _primary = fragment;
            }
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_transaction != null)
            {
                _transaction.Commit();
                _transaction = null;
                _manager.ExecutePendingTransactions();
            }
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}

namespace Android.Support.V4.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.App;
    using Android.Content;
    using Android.Util;
    using Android.Views;
    using Java.Lang;

    /// <summary>Supplies a pager's pages and their titles.</summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager { get; set; }
        public abstract int Count { get; }
        public virtual ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException();
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
    }

    /// <summary>Shows one page of its adapter at a time; every page is built (as with a large
    /// off-screen limit) once the pager is laid out.</summary>
    public class ViewPager : ViewGroup
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _current;
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _items.Clear();
                if (value != null)
                {
                    value.Pager = this;
                    Device.Current.Loop.Post(Populate, 0);
                }
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored here; the page changes at once.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _items.Count == 0)
            {
                _current = item;
                return;
            }

            item = System.Math.Max(0, System.Math.Min(item, _adapter.Count - 1));
            if (item != _current)
            {
                _current = item;
                Populate();
            }
        }

        internal void Populate()
        {
            var count = _adapter?.Count ?? 0;
            if (count == 0)
            {
                return;
            }

            _current = System.Math.Max(0, System.Math.Min(_current, count - 1));
            _adapter.StartUpdate(this);
            while (_items.Count < count)
            {
                _items.Add(_adapter.InstantiateItem(this, _items.Count));
            }

            _adapter.SetPrimaryItem(this, _current, _items[_current]);
            _adapter.FinishUpdate(this);
        }

        internal override IEnumerable<View> ShownChildren =>
            _current < _items.Count ? Children.Where(c => _adapter.IsViewFromObject(c, _items[_current])) : Enumerable.Empty<View>();
    }
}

namespace Android.Support.V4.Widget
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.Util;
    using Android.Views;

    /// <summary>A layout whose first child is the content and whose other children are drawers.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        private readonly HashSet<View> _open = new HashSet<View>();
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal int LockMode { get; private set; }
        /// <summary>
        /// Every child after the first counts as a drawer here, where the library tells a drawer by
        /// its layout_gravity.
        /// </summary>
        internal IEnumerable<View> Drawers => Children.Skip(1);
        internal override IEnumerable<View> ShownChildren => Children.Take(1).Concat(Drawers.Where(_open.Contains));

        public void SetDrawerLockMode(int lockMode)
        {
            LockMode = lockMode;
            if (lockMode == LockModeLockedClosed)
            {
                CloseDrawers();
            }
        }

        /// <summary>
        /// Opens at once with no animation; in the library the drawer animates open and
        /// IsDrawerOpen turns true only once it has fully settled.
        /// </summary>
        public void OpenDrawer(View drawerView)
        {
            _open.Add(drawerView);
        }

        public void CloseDrawer(View drawerView)
        {
            _open.Remove(drawerView);
        }
        public void CloseDrawers() => _open.ToList().ForEach(CloseDrawer);
        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
    }

    /// <summary>Pull-to-refresh: the device's "refresh" command raises Refresh.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler Refresh;
        public bool Refreshing { get; set; }

        internal void PullToRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V7.App
{
    using Android.App;
    using Android.Support.V4.App;
    using Android.Support.V7.Widget;

    /// <summary>An AppCompat activity: a support action bar, optionally shown by a toolbar.</summary>
    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar _supportActionBar;
        /// <summary>
        /// Never null here, since one without a toolbar is made on first use; AppCompat gives null
        /// when the theme has no action bar and none was set.
        /// </summary>
        public ActionBar SupportActionBar => _supportActionBar ?? (_supportActionBar = new ActionBar(this, null));
        public void SetSupportActionBar(Toolbar toolbar) => _supportActionBar = new ActionBar(this, toolbar);
    }

    /// <summary>The support action bar; its title also shows on the toolbar it stands for.</summary>
    public class ActionBar : Android.App.ActionBar
    {
        private readonly Toolbar _toolbar;

        internal ActionBar(Activity activity, Toolbar toolbar)
            : base(activity)
        {
            _toolbar = toolbar;
        }

        public override string Title
        {
            get => base.Title;
            set
            {
                base.Title = value;
                if (_toolbar != null)
                {
                    _toolbar.Title = value;
                }
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    using Android.Content;
    using Android.Util;
    using Android.Views;

    /// <summary>A toolbar standing for the action bar.</summary>
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
    }
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    using Android.Content;
    using Android.Support.V4.View;
    using Android.Util;
    using Android.Widget;

    /// <summary>Tabs for a ViewPager's pages, titled by its adapter.</summary>
    public class TabPageIndicator : HorizontalScrollView
    {
        public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal ViewPager Pager { get; private set; }

        public int CurrentItem
        {
            get => Pager?.CurrentItem ?? 0;
            set => Pager.CurrentItem = value;
        }

        /// <summary>
        /// Only the pager is kept; the library's indicator also builds its tabs from the adapter's
        /// titles and listens for page changes to follow the current page.
        /// </summary>
        public void SetViewPager(ViewPager view) => Pager = view;
    }
}
