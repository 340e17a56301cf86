/*
 * Contract for sending analytics: named events, page methods, page actions and exceptions, several
 * of them carrying a dictionary of string properties.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.Services.Interfaces
{
   public interface IAnalyticsService
   {
       void TrackEvent(string name, Dictionary<string, string> dict);

       void TrackMethod(string pageTitle, string methodName);

       void TrackMethod(string pageTitle, string methodName, Dictionary<string, string> dict);

       void TrackAction(string pageTitle, string actionName);

       /// <summary>
       /// Records an exception labelled only with a method name, while TrackError takes a property
       /// dictionary instead.
       /// </summary>
       void TrackErrorByMethodName(Exception ex, string methodName);

       void TrackError(Exception ex, Dictionary<string, string> dict);
   }
}
