/*
 * Builds the identifier strings for the built-in SOAP note custom form entries by joining a shared
 * prefix to a field name, and groups them into lists. Each constant is concatenated from BASE at
 * compile time, so changing CF_BASE or GENERIC_IDENTIFIER renames every identifier.
 */
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Shared
{
    public static class SOAPNoteCustomEntryIdentifiers
    {
        public const string CF_BASE = "cf";
        public const string GENERIC_IDENTIFIER = "_SoapNote_";
        /// <summary>
        /// The prefix is "cf" followed by "_SoapNote_", so DATE becomes "cf_SoapNote_Date".
        /// </summary>
        public const string BASE = CF_BASE + GENERIC_IDENTIFIER;
        public const string DATE = BASE + "Date";
        public const string START_TIME = BASE + "StartTime";
        public const string END_TIME = BASE + "EndTime";
        public const string SIGNATURE = BASE + "Signature";
        public const string LOCATION = BASE + "Location";
        public const string SERVICE_LOCATION = BASE + "ServiceLocation";
        public const string SERVICES = BASE + "Services";
        public const string NOTES = BASE + "Notes";
        public static IList<string> BuiltInEntries = new List<string> {
            DATE, START_TIME, END_TIME, SIGNATURE, LOCATION, SERVICE_LOCATION, SERVICES, NOTES
        };
        /// <summary>
        /// A two-entry subset of BuiltInEntries. Both lists are public static and mutable, so a
        /// change made through one caller is seen by every other.
        /// </summary>
        public static List<string> VantageIntegrationEntries = new List<string>
        {
            SERVICES, SERVICE_LOCATION
        };
    }
}
