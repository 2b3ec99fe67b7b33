/*
 * Inflates the ticket detail layout with bindings and binds the host's action bar title to the
 * view model's Title. Every resume sets the up-only action bar option.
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
    /// One ticket; the action bar shows its reference code.
    /// </summary>
    public class TicketDetailView : BaseFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // A null root means the layout's root parameters are not applied and the view comes
            // back unattached. The fragment framework then adds it to the container.
            var view = this.BindingInflate(Resource.Layout.TicketDetailView, null);

            var set = this.CreateBindingSet<TicketDetailView, TicketDetailViewModel>();
            set.Bind(((AppCompatActivity)Activity).SupportActionBar).For(v => v.Title).To(vm => vm.Title);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetupActionBar(ActionBarSetupOption.ShowNavigationUpOnly);
        }
    }
}
