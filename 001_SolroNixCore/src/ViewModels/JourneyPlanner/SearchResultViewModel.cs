namespace SolroNix.Core
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using SolroNix.Core.Services;
    using SolroNix.Core.Services.JourneryPlanner;
    using SolroNix.Core.ViewModels;

    /// <summary>
    /// The journey found: the itinerary items of the first route's legs and the two ends. Load
    /// publishes SearchResultMessage once they are set.
    /// </summary>
    public class SearchResultViewModel : BaseViewModel
    {
        private readonly ISearchInputService _searchInputService;
        private readonly IMvxMessenger _messenger;
        private ObservableCollection<ItineraryItem> _items = new ObservableCollection<ItineraryItem>();
        private double _originLat;
        private double _originLng;
        private double _destinationLat;
        private double _destinationLng;

        public SearchResultViewModel(ISearchInputService searchInputService, IMvxMessenger messenger)
        {
            _searchInputService = searchInputService;
            _messenger = messenger;
            Title = "Search Result";
        }

        public ObservableCollection<ItineraryItem> Items
        {
            get { return _items; }
            set { _items = value; RaisePropertyChanged(() => Items); }
        }

        public double OriginLat
        {
            get { return _originLat; }
            set { _originLat = value; RaisePropertyChanged(() => OriginLat); }
        }

        public double OriginLng
        {
            get { return _originLng; }
            set { _originLng = value; RaisePropertyChanged(() => OriginLng); }
        }

        public double DestinationLat
        {
            get { return _destinationLat; }
            set { _destinationLat = value; RaisePropertyChanged(() => DestinationLat); }
        }

        public double DestinationLng
        {
            get { return _destinationLng; }
            set { _destinationLng = value; RaisePropertyChanged(() => DestinationLng); }
        }

        public void Load()
        {
            try
            {
                Items.Clear();
                var result = _searchInputService.Result;
                var resource = result == null || result.resourceSets == null ? null : result.resourceSets
                    .Where(s => s.resources != null).SelectMany(s => s.resources).FirstOrDefault();
                if (resource != null && resource.routeLegs != null)
                {
                    foreach (var item in resource.routeLegs.Where(l => l.itineraryItems != null).SelectMany(l => l.itineraryItems))
                    {
                        Items.Add(item);
                    }
                }

                OriginLat = _searchInputService.OriginLocation.Lat;
                OriginLng = _searchInputService.OriginLocation.Lng;
                DestinationLat = _searchInputService.DestinationLocation.Lat;
                DestinationLng = _searchInputService.DestinationLocation.Lng;

                _messenger.Publish(new SearchResultMessage(this));
            }
            catch (Exception ex)
            {
                AsyncErrorHandler.HandleException(ex);
            }
        }
    }

    /// <summary>
    /// Published by SearchResultViewModel.Load when the result is ready to draw.
    /// </summary>
    public class SearchResultMessage : MvxMessage
    {
        public SearchResultMessage(object sender) : base(sender)
        {
        }
    }
}
