/*
 * Keeps one process-wide record of the logged-in user, the selected client and target, and when
 * the app launched, the user logged in and the client was chosen, so that error logs can carry
 * this context. Callers set the properties through Current. The duration properties compute
 * elapsed seconds from the stored times on every read, and GetCustomDataDictionary collects every
 * property by reflection into a map from name to value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuadeVio.Catalyst.Shared
{
    public sealed class ErrorLoggingDetails
    {
        private static readonly object padlock = new object();

        private static ErrorLoggingDetails instance = null;

        public string CurrentStudent { get; set; }
        public Guid CurrentStudentId { get; set; }
        public string CurrentUserName { get; set; }
        public Guid CurrentUserId { get; set; }

        /// <summary>
        /// Creates the single instance lazily under padlock, so concurrent first reads still get
        /// the same object. The lock covers only creation and reading of the reference, not the
        /// properties.
        /// </summary>
        public static ErrorLoggingDetails Current
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ErrorLoggingDetails();
                    }

                    return instance;
                }
            }
        }
        public Guid CurrentTarget { get; set; }
        public Guid CurrentOrganizationId { get; set; }
        public string CurrentStudentCode { get; set; }
        public DateTime LoginTime { get; set; }
        public DateTime AppLaunchTime { get; set; }
        public DateTime StudentSelectedTime { get; set; }

        /// <summary>
        /// Truncates the elapsed time to whole seconds, so 90.7 s gives "90 sec". A time set in the
        /// future gives a negative count, which shows as "N/A".
        /// </summary>
        public string DurationSinceLaunch
        {
            get
            {
                var seconds = (int)(DateTime.Now - AppLaunchTime).TotalSeconds;

                return (seconds >= 0 ? $"{seconds} sec" : "N/A");
            }
        }

        public string DurationSinceLogin
        {
            get
            {
                var seconds = (int)(DateTime.Now - LoginTime).TotalSeconds;

                return (seconds >= 0 ? $"{seconds} sec" : "N/A");
            }
        }

        public string DurationSinceStudentSelected
        {
            get
            {
                var seconds = (int)(DateTime.Now - StudentSelectedTime).TotalSeconds;

                return (seconds >= 0 ? $"{seconds} sec" : "N/A");
            }
        }

        /// <summary>
        /// Keys are property names. The durations are properties too, so they appear as their
        /// string values at the moment of the call. Current is skipped because it would return this
        /// same instance.
        /// </summary>
        public IDictionary GetCustomDataDictionary()
        {
            var currentProperties = this.GetType().GetRuntimeProperties();
            var dictionary = new Dictionary<object, object>();

            foreach (var prop in currentProperties.Where(x => x.Name != nameof(ErrorLoggingDetails.Current)))
            {
                dictionary.Add(prop.Name, prop.GetValue(this));
            }

            return dictionary;
        }
    }
}
