namespace SolroNix.Core
{
    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.ViewModels;
    using SolroNix.Core.Services.JourneryPlanner;
    using SolroNix.Core.ViewModels;

    /// <summary>
    /// The MvvmCross application: registers the core's own services as single instances and
    /// starts on MainViewModel. LocationService is built on first use, from what Setup registered.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            Mvx.RegisterSingleton<IInMemoryService>(new InMemoryService());
            Mvx.RegisterSingleton<ISearchInputService>(new SearchInputService());
            Mvx.RegisterSingleton<ILocationService>(() => Mvx.IocConstruct<LocationService>());

            RegisterAppStart<MainViewModel>();
        }
    }
}
