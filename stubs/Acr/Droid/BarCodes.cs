// Stand-in for Acr.BarCodes' Android implementation (BarCodesImpl) and Acr.MvvmCross's BarCodes
// plugin loader: a read returns the code the device's camera was last shown ("scan CODE").
namespace Acr.BarCodes
{
    using System.Threading;
    using System.Threading.Tasks;
    using Android.App;

    /// <summary>
    /// Reads the device's pending scan; none is a failed read.
    /// </summary>
    public class BarCodesImpl : IBarCodes
    {
        public Task<BarCodeResult> Read(BarCodeReadConfiguration config = null, CancellationToken cancelToken = default(CancellationToken))
        {
            return Task.FromResult(new BarCodeResult(Device.Current.TakeScan(), BarCodeFormat.QR_CODE));
        }
    }
}

namespace Acr.MvvmCross.Plugins.BarCodes
{
    using Acr.BarCodes;
    using Cirrious.CrossCore;

    /// <summary>
    /// Registers the device's IBarCodes.
    /// </summary>
    public class PluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IBarCodes>())
            {
                Mvx.RegisterSingleton<IBarCodes>(new BarCodesImpl());
            }
        }
    }
}
