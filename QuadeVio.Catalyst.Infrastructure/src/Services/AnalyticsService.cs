/*
 * Forwards page, method and command events to App Center Analytics and exceptions to App Center
 * Crashes. Each call carries a small string dictionary whose key ("Method", "Command" or "Method
 * Name") labels the value.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AnalyticsService : IAnalyticsService
    {
        public void TrackMethod(string pageTitle, string methodName)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("Method", methodName);
            Analytics.TrackEvent(pageTitle, dict);
        }

        public void TrackMethod(string pageTitle, string methodName, Dictionary<string, string> dict)
        {
            // Adds to the caller's dictionary, which is therefore changed. A dictionary that
            // already has a "Method" key makes Add throw ArgumentException.
            dict.Add("Method", methodName);
            Analytics.TrackEvent(pageTitle, dict);
        }

        public void TrackAction(string pageTitle, string actionName)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("Command", actionName);
            Analytics.TrackEvent(pageTitle, dict);
        }

        public void TrackEvent(string name, Dictionary<string, string> dict)
        {
            Analytics.TrackEvent(name, dict);
        }

        public void TrackError(Exception ex, Dictionary<string, string> dict)
        {
            Crashes.TrackError(ex, dict);
        }

        public void TrackErrorByMethodName(Exception ex, string methodName)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("Method Name", methodName);
            TrackError(ex, dict);
        }
    }
}
