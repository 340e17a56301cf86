/*
 * Refreshes the API auth token before a sync once the stored token is 45 or more minutes old.
 * Nothing happens when no update time is recorded. A refresh failure is only logged, so the sync
 * that follows still goes ahead.
 */
using System;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class SyncTokenRefreshService : ISyncTokenService
    {
        private IAnalyticsService analyticsService;
        private IAuthTokenService authTokenService;
        public SyncTokenRefreshService(IAnalyticsService analyticsService, IAuthTokenService authTokenService)
        {
            this.analyticsService = analyticsService;
            this.authTokenService = authTokenService;
        }
        public async Task Refresh(string pageNameAnalytics = "Synchronization Service")
        {
	        DateTime? lastTokenUpdate = await authTokenService.GetTokenLastUpdate();
	        if (lastTokenUpdate != null)
	        {
		        TimeSpan ts = DateTime.Now.Subtract((DateTime)lastTokenUpdate);
		        // For example, a token updated 50 minutes ago is refreshed, while one updated 30
		        // minutes ago is left as it is.
		        if (ts.TotalMinutes >= 45) //Token should last 60 min
		        {
			        try
			        {
				        await authTokenService.RefreshApiToken();
			        }
			        catch (Exception e)
			        {
				        Log.Error(e, "An error occured refreshing API token before sync");
			        }
		        }
	        }
        }
    }
}
