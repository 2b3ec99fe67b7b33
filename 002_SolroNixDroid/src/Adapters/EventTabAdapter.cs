namespace SolroNix.Droid.Adapters
{
    using Android.Support.V4.App;

    using SolroNix.Core.ViewModels.Event;
    using SolroNix.Droid.Views.Event.EventPast;
    using SolroNix.Droid.Views.Event.EventUpcoming;

    /// <summary>
    /// The event tabs, bound to the two lists the events view model holds.
    /// </summary>
    public class EventTabAdapter : BaseTabAdapter
    {
        private readonly EventViewModel _viewModel;

        public EventTabAdapter(FragmentManager fragmentManager, EventViewModel viewModel)
            : base(fragmentManager, "Upcoming", "Past")
        {
            _viewModel = viewModel;
        }

        public override Fragment GetItem(int position)
        {
            if (position == 0)
            {
                return Page(new EventUpcomingView(), _viewModel.UpcomingViewModel);
            }

            // EventPastView reads the view model it makes itself; this one only fills the base.
            return Page(new EventPastView(), _viewModel.PastViewModel);
        }
    }
}
