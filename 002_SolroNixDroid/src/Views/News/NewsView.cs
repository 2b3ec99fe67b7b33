/*
 * Shows the news list: the bound layout is inflated, pull-to-refresh calls Reload, and the action
 * bar title follows the view model's Title. Each resume sets the drawer option and calls Load.
 */
namespace SolroNix.Droid.Views.News
{
    using Android.OS;
    using Android.Support.V4.Widget;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels.News;

    /// <summary>
    /// News list with pull-to-refresh; the list is pulled again on every resume and a row opens
    /// its detail through the layout's binding.
    /// </summary>
    public class NewsView : BaseFragment
    {
        private NewsViewModel _viewModel;

        public new NewsViewModel ViewModel
        {
            // Cached after the first successful cast; the refresh handler and OnResume both read
            // the view model through here.
            get { return _viewModel ?? (_viewModel = base.ViewModel as NewsViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.NewsView, null);

            var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            // The spinner is cleared as soon as Reload returns, so it shows only for as long as
            // that call blocks.
            refresher.Refresh += (sender, e) =>
            {
                ViewModel.Reload();
                refresher.Refreshing = false;
            };

            var set = this.CreateBindingSet<NewsView, NewsViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationDrawerOnly);
            ViewModel.Load();
        }
    }
}
