namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using Cirrious.MvvmCross.Droid.Fragging.Fragments;
    using Cirrious.MvvmCross.ViewModels;

    using Java.Lang;

    /// <summary>
    /// A pager adapter with fixed tab titles; subclasses give each page's fragment.
    /// </summary>
    public abstract class BaseTabAdapter : FragmentPagerAdapter
    {
        private readonly string[] _titles;

        protected BaseTabAdapter(FragmentManager fragmentManager, params string[] titles)
            : base(fragmentManager)
        {
            _titles = titles;
        }

        public override int Count
        {
            get { return _titles.Length; }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new String(_titles[position]);
        }

        /// <summary>
        /// Binds the page to its view model before the pager creates its view.
        /// </summary>
        protected static Fragment Page(MvxFragment fragment, IMvxViewModel viewModel)
        {
            fragment.ViewModel = viewModel;
            return fragment;
        }
    }
}
