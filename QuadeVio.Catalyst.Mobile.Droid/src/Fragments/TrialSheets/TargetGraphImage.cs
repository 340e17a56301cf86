using System;
using System.Collections.Generic;
using Android.Graphics;
using Autofac;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets
{
    /// <summary>The picture of a target's graph, sized to the screen.</summary>
    public static class TargetGraphImage
    {
        /// <summary>
        /// Downloads the target's chart for the chosen options from the charting address (<c>TargetGraph.GetGraphUrl</c>)
        /// with the signed-in user's token, drawn at the smallest multiple of the 850x450 base that is not enlarged when fitted to the window.
        /// Null when the window has no size, there is no organization or the download fails, which the screen reports as an error.
        /// </summary>
        public static Bitmap GetTargetGraph(this TargetGraph graph, Guid? organizationId, string graphType, string dateRange, string interval,
            IDictionary<string, bool> annotations, IDictionary<string, bool> technicalIndicators, IDictionary<string, bool> settings, int width, int height)
        {
            if (organizationId == null || width <= 0 || height <= 0)
            {
                return null;
            }
            var resolutionMultiplier = (int)Math.Ceiling(Math.Min(width / TargetGraphFragment.IMAGE_WIDTH, height / TargetGraphFragment.IMAGE_HEIGHT));
            try
            {
                var container = DependencySingleton.Instance.Container;
                var url = graph.GetGraphUrl(null, graphType, annotations, technicalIndicators, settings, dateRange, interval, resolutionMultiplier).GetAwaiter().GetResult();
                var token = container.Resolve<IAuthTokenService>().GetToken().GetAwaiter().GetResult();
                return BitmapHelper.GetImageFromBytes(container.Resolve<IRequestProvider>().GetByteArrayAsync(url, token).GetAwaiter().GetResult());
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Unable to download the target graph");
                return null;
            }
        }
    }
}
