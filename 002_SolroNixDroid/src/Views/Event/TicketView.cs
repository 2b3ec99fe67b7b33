/*
 * Lists the tickets. It inflates the bound layout and binds the action bar title to the view
 * model's Title. On each resume it sets the up-only action bar option and loads the list, so
 * coming back from a ticket reloads it.
 */
namespace SolroNix.Droid.Views.Event
{
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;

    using Cirrious.MvvmCross.Binding.BindingContext;
    using Cirrious.MvvmCross.Binding.Droid.BindingContext;

    using SolroNix.Core.ViewModels.Event;

    /// <summary>
    /// The current event's tickets; a row opens the ticket through the layout's binding.
    /// </summary>
    public class TicketView : BaseFragment
    {
        private TicketViewModel _viewModel;

        public new TicketViewModel ViewModel
        {
            // Casts the framework's view model once and keeps it. A null result is not cached, so
            // the cast runs again on the next read.
            get { return _viewModel ?? (_viewModel = base.ViewModel as TicketViewModel); }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.TicketView, null);

            var set = this.CreateBindingSet<TicketView, TicketViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
            ViewModel.Load();
        }
    }
}
