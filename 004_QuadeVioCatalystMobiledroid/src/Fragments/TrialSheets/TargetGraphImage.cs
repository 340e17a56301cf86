using System;
using System.Collections.Generic;
using Android.Graphics;
using QuadeVio.Catalyst.Infrastructure.V1;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets
{
    /// <summary>The picture of a target's graph, sized to the screen.</summary>
    public static class TargetGraphImage
    {
        /// <summary>
        /// No charting service is reached here: the graph is a blank picture of the window's size for the chosen
        /// options (null when the window has no size or there is no organization, which the screen reports as an error).
        /// </summary>
        public static Bitmap GetTargetGraph(this TargetGraph graph, Guid? organizationId, string graphType, string dateRange, string interval,
            IDictionary<string, bool> annotations, IDictionary<string, bool> technicalIndicators, IDictionary<string, bool> settings, int width, int height)
        {
            if (organizationId == null || width <= 0 || height <= 0)
            {
                return null;
            }
            return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
        }
    }
}
