/*
 * On each call, resolves the registered IAppInsightsService from the MvvmCross container and
 * passes the exception to its one-argument Report. If the service resolves to null, reporting is
 * skipped.
 */
using System;

namespace SolroNix.Core.Services
{
    public static class AsyncErrorHandler
    {
        public static void HandleException (Exception exception)
        {
            var appInsightsService = Cirrious.CrossCore.Mvx.Resolve<IAppInsightsService>();
            if (appInsightsService != null)
            {
                appInsightsService.Report(exception);
            }
        }
    }
}
