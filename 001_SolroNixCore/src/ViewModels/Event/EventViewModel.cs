/*
 * Builds the events screen from two child view models, past and upcoming, each made once by the
 * IoC container when this view model is constructed, and sets the screen title.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using SolroNix.Core.ViewModels.EventPast;

namespace SolroNix.Core.ViewModels.Event
{
    public class EventViewModel : BaseViewModel
    {
        public EventViewModel()
        {
            PastViewModel = Mvx.IocConstruct<EventPastViewModel>();
            UpcomingViewModel = Mvx.IocConstruct<EventUpcomingViewModel>();
            Title = "Events";
        }

        public EventPastViewModel PastViewModel { get; private set; }
        public EventUpcomingViewModel UpcomingViewModel { get; private set; }
    }
}
