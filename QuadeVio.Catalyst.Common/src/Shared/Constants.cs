/*
 * Shared tuning values and database file names. They are static readonly rather than const, so
 * each value is read at run time from this assembly, and a change reaches callers without
 * recompiling them.
 */
namespace QuadeVio.Catalyst.Shared
{
    public class Constants
    {
        /// <summary>
        /// Minimum period of time in order to continue a Mass Trial
        /// </summary>
        public static readonly int MTS_MINIMUM_INTERVAL_IN_SECONDS = 5;

        /// <summary>
        /// The duration of time before videos that have been uploaded to the server
        /// are deleted from disk in order to preserve space
        /// </summary>
        public static readonly long KEEP_VIDEOS_DAYS = 15; 

        /// <summary>
        /// The time multiplier for the number of seconds of delay when files
        /// fail to upload
        /// </summary>
        public static readonly double BACKOFF_PERIOD = 2;

        /// <summary>
        /// Realm DB encryption key used to physically store
        /// the encryption key for main db file in android
        /// and not change when the database is written
        /// </summary>
        public static readonly string DB_ENCRYPTIONKEY = "encryptionKey";
        
        /// <summary>
        /// Realm DB file name
        /// </summary>
        public static readonly string CATALYST_DB = "CatalystDB.realm"; 
        
        /// <summary>
        /// File name of a second Realm database, kept apart from CATALYST_DB.
        /// </summary>
        public static readonly string CATALYST_EVENT_LOG = "CatalystEventLog.realm";
    }
}
