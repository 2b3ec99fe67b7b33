namespace SolroNix.Droid.Helpers.NavigationPresenter
{
    using System;

    using Android.Support.V4.App;

    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Droid.Fragging.Fragments;
    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;
    using Cirrious.MvvmCross.Views;

    using SolroNix.Droid.Views;

    /// <summary>
    /// The app's presenter, as registered by Setup; MainView hands itself over so fragments can
    /// be shown in its content frame.
    /// </summary>
    public interface INavigationPresenter : IMvxAndroidViewPresenter
    {
        MainView MainView { get; set; }
    }

    /// <summary>
    /// Shows a view model whose view is a fragment in MainView's content frame, keeping the back
    /// stack; any other view is started as an activity.
    /// </summary>
    public class NavigationPresenter : MvxAndroidViewPresenter, INavigationPresenter
    {
        public MainView MainView { get; set; }

        public override void Show(MvxViewModelRequest request)
        {
            var viewType = Mvx.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType);
            var instanceRequest = request as MvxViewModelInstanceRequest;

            if (MainView == null || instanceRequest == null || !typeof(Fragment).IsAssignableFrom(viewType))
            {
                base.Show(request);
                return;
            }

            var fragment = (MvxFragment)Activator.CreateInstance(viewType);
            fragment.ViewModel = instanceRequest.ViewModelInstance;

            MainView.SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.content_frame, fragment)
                .AddToBackStack(null)
                .Commit();
        }
    }
}
