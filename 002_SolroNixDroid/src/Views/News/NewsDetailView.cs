/*
 * Shows one news item: the layout is inflated with bindings, and the action bar title is bound to
 * Item.Title. HasOptionsMenu is set so that the fragment takes part in the options menu. On every
 * resume the action bar is switched to up navigation and LoadItemsCommand is run.
 */
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using SolroNix.Core.ViewModels.News;

namespace SolroNix.Droid.Views.News
{
    public class NewsDetailView : BaseFragment
    {   
        private NewsDetailViewModel _viewModel;

        public NewsDetailViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = base.ViewModel as NewsDetailViewModel); }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.view_detail, null);

            var bindingSet = this.CreateBindingSet<NewsDetailView, NewsDetailViewModel>();
            bindingSet.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Item.Title);
            bindingSet.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
            // Because this runs in OnResume, the item is loaded again each time the fragment
            // returns to the foreground.
            ViewModel.LoadItemsCommand.Execute();
        }

    }
}
